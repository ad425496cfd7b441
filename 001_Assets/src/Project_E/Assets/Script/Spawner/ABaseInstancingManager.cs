/*
 * On Start, asks the subclass for a list of prefab resource paths and instantiates each one under
 * an inactive DummyRepo child, so the copies are loaded but stay inactive. The helpers turn
 * character table IDs into prefab paths and skip paths that are already listed.
 */
using System.Collections;
using UnityEngine;

namespace Torvaria
{
	public abstract class ABaseInstancingManager : MonoBehaviour {
		public Transform dummyRepo;
		abstract protected ArrayList Do();
		
		void CallDo()
		{
			if(dummyRepo == null)
			{
				dummyRepo = new GameObject("DummyRepo").transform;
				dummyRepo.parent = transform;
				dummyRepo.gameObject.SetActive(false);
			}
			
			ArrayList l = Do();
			
			// Every element must be a string path, since the loop casts each one.
			foreach(string p in l)
				ResourcesLoader.InstantiateResource(p,  dummyRepo);
		}
		
		private void Start () {
			CallDo();
		}
		
		protected ArrayList NewArrayList(int[] _creatures)
		{
			ArrayList al = new ArrayList();
			
			foreach(int tableID in _creatures)
			{
				string p = ActionAgentHelper.GetPrefabPath(tableID);
				
				if(al.Contains(p))
					continue;
				
				al.Add(p);
			}
			
			return al;
		}
		
		protected void CheckAddID(ArrayList _repo, int _tableID)
		{
			string p = ActionAgentHelper.GetPrefabPath(_tableID);
			if(_repo.Contains(p))
				return;
			
			_repo.Add(p);
		}
		
		protected void CheckAddID(ArrayList _repo, IEnumerable _sps)
		{
			foreach(ABaseSpawnPoint sp in _sps)
			{
				CheckAddID(_repo, sp.TableID);
			}
		}

	}
}
