/*
 * Switches the lobby screen between the lobby and world-map object groups. The faded switch
 * activates the fade object and waits, in a coroutine, for the duration of the first UITweener
 * found under it. After that wait it sets the lobby button, the scene's lobby object and the world
 * upper object, then swaps the groups. The no-fade variants swap only the two groups, at once.
 * StageView opens the stage selection panel with no parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;





namespace Torvaria
{
    public class LobbyWorldSwitcher : MonoBehaviour
    {
        public GameObject[] lobby;
        public GameObject[] worldMap;

        public GameObject fadeInOut;

        public GameObject lobbybutton;

        public LobbyWorldSwitcher()
        {

        }

        void ToLobby()
        {
            Switch(lobby, worldMap, true);
        }

        void ToWorldMap()
        {
            Switch(worldMap, lobby, false);
        }

        void Switch(GameObject[] _on, GameObject[] _off, bool _IsBtn)
        {
            fadeInOut.SetActive(true);
            // The delay is the duration of the first UITweener under the fade object, so the
            // groups swap while the screen is covered; the fade object needs such a tweener, or
            // this line throws.
            UITweener fadeInEffect = fadeInOut.GetComponentInChildren<UITweener>();
            StartCoroutine(CoroutineSwitch(_on, _off, fadeInEffect.duration, _IsBtn));
        }

        IEnumerator CoroutineSwitch(GameObject[] _on, GameObject[] _off, float _delay, bool _IsBtn)
        {
            yield return new WaitForSeconds(_delay);

            // _IsBtn is true only for the lobby direction, so the lobby button and lobby object
            // show there while the world upper object shows only on the world map.
            lobbybutton.SetActive(_IsBtn);

            LobbySceneLogic.Inst.lobby.SetActive(_IsBtn);
            
            LobbySceneLogic.Inst.worldUpperObject.gameObject.SetActive(!_IsBtn);

            // The outgoing group is hidden before the incoming one is shown, so both groups are
            // never active together.
            foreach (GameObject hide in _off)
            {
                hide.SetActive(false);
            }
            foreach (GameObject view in _on)
            {
                view.SetActive(true);
            }
        }

        void Start()
        {
        }


        public void ToLobbyNoFade()
        {
            SwitchNoFade(lobby, worldMap);
        }

        public void ToWorldMapNoFade()
        {
            SwitchNoFade(worldMap, lobby);
        }

        void SwitchNoFade(GameObject[] _on, GameObject[] _off)
        {
            foreach (GameObject off in _off)
            {
                off.SetActive(false);
            }
            foreach (GameObject ob in _on)
            {
                ob.SetActive(true);
            }
        }

        public void StageView()
        {
            LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.Show(null);
        }

        public GameObject GetNextStage()
        {
            int selectStage = References._GamerData.selectStageID;

            if (!References._GamerData.StageData.IsNormalClearStage(selectStage + 1))
            {
                selectStage++;
            }

            if (selectStage > Stage.hardModeIndex)
            {
                if (!References._GamerData.StageData.IsClearHardStage(selectStage + 1))
                {
                    selectStage++;
                }
                selectStage -= Stage.hardModeIndex;
            }

            int mapNum = selectStage / 10;

            return new GameObject();
        }
    }
}
