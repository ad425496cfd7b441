/*
 * Serves as the scene's ISceneInfo. Awake registers it as SceneInfo.Inst and OnDestroy clears it.
 * Every member forwards to the SceneEnvInfo in sei, so sei must be assigned before any of them is
 * used.
 */
using UnityEngine;

namespace Torvaria {
    public class SceneEnvProxy : MonoBehaviour, ISceneInfo {
        public SceneEnvInfo sei = null;

        /// <summary>
        /// Stage ID set by SetPrerequisites and used to find the level prefab. It is separate from
        /// the CurrentStageID property, which reads and writes sei.
        /// </summary>
        public int currentStageID = 0;

        public int CurrentStageID {
            get { return sei.CurrentStageID; }
            set { sei.CurrentStageID = value; }
        }

        public GameObject[] Backgrounds {
            get {
                return sei.Backgrounds;
            }
        }

        public GameObject[] SpawnInfos {
            get {
                return sei.SpawnInfos;
            }
        }

        public GameObject[] Particles {
            get {
                return sei.Particles;
            }
        }

        public GlobalEffect[] GlobalEffects {
            get { return sei.GlobalEffects; }
        }

        public bool GetAppearGuardians() {
            return sei.GetAppearGuardians();
        }

        public void ResetStartingPoint(float _radius) {
            sei.ResetStartingPoint(_radius);
        }

        void Awake() {
            SceneInfo.Inst = this;
        }

        void OnDestroy() {
            SceneInfo.Inst = null;
        }
    }
}
