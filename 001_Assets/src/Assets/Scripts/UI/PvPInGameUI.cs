/*
 * Asks the player in a yes/no system message whether to return to the lobby. Yes hides this object
 * and loads the lobby scene, and No does nothing.
 */
using UnityEngine;
using Fensanix;
using Torvaria.Net;

namespace Torvaria
{
	public class PvPInGameUI : MonoBehaviour
	{
		public void ShowLobbyMsg()
		{
			References.Inst.sysMsgUI.SetFuncYes(OnOKLobby, null);
			References.Inst.sysMsgUI.SetFuncNo(OnCancelLobby, null);

			References.Inst.sysMsgUI.Show(StringTable.Get("$$ResultToLobby"), false);
		}

		void OnOKLobby(params object[] _params)
		{
			gameObject.SetActive(false);
			References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
		}

		void OnCancelLobby(params object[] _params)
		{
		}

		void OnDestroy()
		{
		}
	}
}
