/*
 * Sets up a tutorial lobby scene. Init spawns the background and effect prefabs under the given UI
 * root and keeps that root. It then places an idle character for the party hero followed by each
 * party table ID, with character i going under parents[i]. OnEnd spawns the final camera resource
 * under the stored root, so Init must run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class TutorialLobby_2995 : MonoBehaviour
    {
        private Transform uiRoot;

        public Transform[] parents;
        public GameObject prefabBG;
        public GameObject prefabBGFX;
        
        public void Init(Transform _uiRoot)
        {
            Util.InstantiatePrefab(prefabBG, uiRoot = _uiRoot);
            Util.InstantiatePrefab(prefabBGFX, uiRoot);

            var characters = new List<int>();
            // The hero goes first, so parents[0] receives the hero and later parents receive the
            // party members in the order GetPartyTableIDs returns them.
            characters.Add(References._GamerData.GetHeroInParty().tableID);

            foreach (int pivotID in References._GamerData.GetPartyTableIDs())
            {
                characters.Add(pivotID);
            }
            // parents needs at least as many entries as characters; if there are fewer, the
            // indexing throws.
            for (int i = 0; i < characters.Count; ++i)
            {
                var prefabInformation = GameDataRepository.Inst.GetCharacterTableData(characters[i]);
                ActionAgentHelper.CreatePrefabIP(prefabInformation, parents[i], "Idle");
            }
        }

        void OnEnd()
        {
            Util.InstantiateResource("UIPrefabs/Tutorial_2995_LastCam", uiRoot);
        }
    }
}
