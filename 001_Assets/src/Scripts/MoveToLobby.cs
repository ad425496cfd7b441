/*
 * Fades to black and loads the lobby: Set starts a coroutine that shows the black overlay, waits
 * one frame, then requests the Lobby scene.
 */
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    public class MoveToLobby : MonoBehaviour
    {
        IEnumerator StartLoadLevel()
        {
            References2D.Inst.black.SetActive(true);
            yield return null;
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        public void Set()
        {
            StartCoroutine(StartLoadLevel());
        }
    }
}
