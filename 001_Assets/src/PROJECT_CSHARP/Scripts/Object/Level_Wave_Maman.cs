/*
 * Sets up a boss level. Awake loads the prefab at mamanPath, instantiates it under mamanParent,
 * hooks its init and death events and hands it the falling-things object. When the selected stage
 * ID lies in the world-boss range, Start turns on the pre-boss settings and the controller's init
 * event turns on the world-boss settings. The death event makes a single FunctionCollection call
 * aimed at the spawner.
 */
using UnityEngine;
using Fensanix;
using System.Xml.Serialization;

namespace Torvaria {
    public class MamanLevel : MonoBehaviour {
        public GameObject preWorldBossSettings = null;
        public GameObject worldBossSettings = null;
        public Transform  mamanParent       = null;
        public string     mamanPath         = null;
        public FallingThings ft = null;
        public GameObject spawner = null;

        void Awake() {
            GameObject prefab = ResourcesLoader.Load<GameObject>(mamanPath);
            MamanController mc  = Util.InstantiatePrefab(prefab, mamanParent).GetComponent<MamanController>();
            mc.eventOnInit += OnMamanInit;
            mc.eventOnDie  += OnMamanDied;
            mc.fallingThings = ft;
        }

        void Start() {
            if (References._GamerData != null) {
                // Both bounds are inclusive. Without GamerData, neither settings object is
                // activated.
                if (References._GamerData.selectStageID >= Define.Value.WorldBossStartID &&
                    References._GamerData.selectStageID <= Define.Value.WorldBossEndID) {
                    preWorldBossSettings.SetActive(true);
                }
            }
        }

        void OnMamanInit() {
            if (References._GamerData != null) {
                if (References._GamerData.selectStageID >= Define.Value.WorldBossStartID &&
                    References._GamerData.selectStageID <= Define.Value.WorldBossEndID) {
                    worldBossSettings.SetActive(true);
                }
            }
        }

        void OnMamanDied() {
            FunctionCollection.Param param = new FunctionCollection.Param();
            param.function = "CustomFunction";
            param.param1 = new UnityEngine.Object[]{ spawner };
            // The spawner travels as param1 and the name Spawner_KillAll as param2 of the
            // CustomFunction call.
            param.param2 = "Spawner_KillAll";

            FunctionCollection.Inst.Call(param);
        }
    }
}
