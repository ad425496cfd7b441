//using Com.Game;
//using Com.Game.Global;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
//using Sm;

namespace Torvaria
{
	public abstract class AController : MonoBehaviour
	{
		/// <summary>
		/// Subclasses decide how _params is read; this base never reads it.
		/// </summary>
		abstract public void SetEnabled(bool _enable, params object[] _params);
	}

}
