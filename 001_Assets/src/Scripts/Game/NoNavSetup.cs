/*
 * A setup component whose attributes are fixed in code: it is never move-animated and always
 * Fixed, with no inspector fields to change either.
 */
using UnityEngine;

namespace Torvaria {

  /// <summary>
  /// Fixed とするくせに、NavMeshAgent がある場合に使う
  /// </summary>
  public class NoNavSetup : ABaseObjSetup {

	public AttrInfo attrInfo;

	public override ABaseAttrInfo GetAttrInfo() {
	  return attrInfo;
	}

	[System.Serializable]
	  public class AttrInfo : ABaseObjSetup.ABaseAttrInfo {

		public override bool MoveAnim {
		  get { return false; }
		}
		public override bool Fixed {
		  get { return true; }
		}
	}

  }

}
