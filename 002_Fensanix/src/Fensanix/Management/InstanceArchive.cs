/*
 * Keeps a list of plain objects created by type. Each object is added before Init runs with the
 * given parameters. Callers can fetch the first object assignable to a requested type.
 */
using UnityEngine;
using System.Collections;


namespace Fensanix
{
	public class InstanceArchive : MonoBehaviour
	{
		public interface IInstace
		{
			void Init( params object[] _params );
		}

		ArrayList instances = new ArrayList();
		public T AddInstance<T>( params object[] _initParams ) where T : IInstace, new()
		{
			T inst = new T();
			instances.Add(inst);
			inst.Init( _initParams );
			return inst;
		}

		public void RemoveInstance( IInstace _inst )
		{
			instances.Remove(_inst);
		}

		public T GetInstance<T>() where T : class, IInstace
		{
			foreach( IInstace inst in instances ) {
				// Returns the earliest-added match, so asking for a base type or interface returns
				// whichever matching subclass instance was added first.
				T returnInst = inst as T;
				if( returnInst != null ) {
					return returnInst;
				}
			}
			return null;
		}
	}
}
