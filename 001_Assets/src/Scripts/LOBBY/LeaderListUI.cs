/*
 * Scene UI for the leader list, with entries as children of itemParent. Repositioning uses that
 * parent, and hiding the UI removes every entry.
 */
using Fensanix;
using UnityEngine;
using static Fensanix.ANewGDR;
//using Fensanix.Cloud.TableData;
using static Fensanix.ABDR;
//using Fensanix.Cloud;

namespace Torvaria
{
	public class LeaderListUI : BaseSceneUI
	{
		public GameObject itemPrefab;
		public Transform itemParent;

		protected override UIWidgetContainer GetRepositionExe()
		{
			return GetRepositionExe(itemParent);
		}

		protected override void OnShow(object _param)
		{
			ILobbySceneLogic logic = _param as ILobbySceneLogic;
		}

		protected override void OnHide()
		{
			foreach (Transform child in itemParent)
			{
				// Destroy only takes effect at the end of the frame, so the entry is deactivated
				// first to disappear at once.
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}
	}
}
