/*
 * Starts a level scene's environment build. Awake registers the loader as LastInst and initialises
 * the stage scene state. It then hands the selected stage ID, level data path, sector objects and
 * lightmap to SceneEnvInfo.SetPrerequisites, so References._GamerData must exist. OnDestroy clears
 * LastInst.
 */
using Fensanix;
using System.Collections;
using UnityEngine;

namespace Torvaria {
    public class SceneEnvLoader : MonoBehaviour {
        public static SceneEnvLoader LastInst = null;

        [System.Serializable]
        public class SectorInfo {
            public string     key        = null;
            public GameObject gameObject = null;
        }

        public string      levelDataPath = null;
        public SectorInfo[] sectorInfos  = default(SectorInfo[]);
        public Texture2D    lightMap     = null;
        private ArrayList GetSectors() {
            // Sector order follows sectorInfos, so SceneEnvInfo's enable and disable indices are
            // positions in this array.
            ArrayList ret = new ArrayList();
            foreach (SectorInfo p in sectorInfos) {
                ret.Add(p.gameObject);
            }

            return ret;
        }

        void OnDestroy() {
            LastInst = null;
        }

        void Awake() {
            LastInst = this;

            References.InitSecenStatue(References.SystemBack.Stage);

            int stageID = 0; 
            stageID = References._GamerData.selectStageID;
            SceneEnvInfo.SetPrerequisites(this.gameObject, stageID, levelDataPath, GetSectors(), lightMap);
        }
    }
}
