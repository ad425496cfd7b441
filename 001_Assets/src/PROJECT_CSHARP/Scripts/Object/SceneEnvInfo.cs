/*
 * Builds a stage's environment when a level scene loads. SetPrerequisites adds a SceneEnvProxy to
 * the loader's object, plus an arena or world launcher when gamer data exists. It then resolves
 * the stage's level prefab path, instantiates it and calls SetEnv on the prefab's SceneEnvInfo.
 * SetEnv toggles sector objects by index, applies fog, turns the camera pivot, attaches camera
 * effects, installs the lightmap and places the player. The instance answers ISceneInfo queries
 * through the proxy and restores the pivot when destroyed. Static helpers keep a path-keyed
 * resource table and an inactive holder object for preloading character prefabs and effect assets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Torvaria {
    public class SceneEnvInfo : MonoBehaviour, ISceneInfo {
        public Transform startingPoint = default(Transform);

        public GlobalEffect[] globalEffects = default(GlobalEffect[]);
        /// <summary>
        /// Indices into the sector list given to SetEnv, that is, positions in the loader's
        /// sectorInfos array.
        /// </summary>
        public int[] enableGameObjects = default(int[]);
        public int[] disableGameObjects = default(int[]);
        public RenderSetting[] renderingSettings = default(RenderSetting[]);

        /// <summary>
        /// Yaw in degrees added to the camera pivot by SetCameraPivot. A value of 0 leaves the
        /// pivot alone and also skips the restore in OnDestroy.
        /// </summary>
        public float camDegree = 0f;
        public GameObject[] cameraFXs = default(GameObject[]);

        [HideInInspector] public int currentStageID = 0;

        public bool appearGuardian = true;

        [Serializable]
        public class RenderSetting {
            public bool fogEnable = true;
            public FogMode fogMode = FogMode.Linear;
            public Color fogColor = new Color(1f, 1f, 1f, 1f);
            public float fogDensity = 0.05f;
            public float fogStartDistance = 0f;
            public float fogEndDistance = 300f;
        }

        public static int testUDStageID = 0;

        #region ISceneInfo implement

        public int CurrentStageID {
            get { return currentStageID; }
            set { currentStageID = value; }
        }

        /// <summary>
        /// Backgrounds and Particles both come from here: the latest SceneEnvLoader's object while
        /// one is alive, otherwise an empty array rather than null.
        /// </summary>
        private GameObject[] GetSceneGameObjects() {
            if (SceneEnvLoader.LastInst == null)
                return new GameObject[]{};
            return new GameObject[]{SceneEnvLoader.LastInst.gameObject};
        }

        public GameObject[] Backgrounds {
            get {
                return GetSceneGameObjects();
            }
        }

        public GameObject[] SpawnInfos {
            get {
                return new GameObject[]{ gameObject };
            }
        }

        public GameObject[] Particles {
            get {
                return GetSceneGameObjects();
            }
        }

        public GlobalEffect[] GlobalEffects {
            get { return globalEffects; }
        }

        public bool GetAppearGuardians() {
            return appearGuardian;
        }

        #endregion

        #region implements

        /// <summary>
        /// Pivot rotation saved by SetCameraPivot and written back by ReleaseCameraPivot; it is
        /// only set when camDegree is nonzero.
        /// </summary>
        Quaternion orgCamDegree = new Quaternion();

        /// <summary>
        /// Drops each actable party member at a random point in a square of side 2 * _radius around
        /// the starting point, keeping the point's height and rotation. With _radius 2 and the
        /// point at x 10, x lands in [8, 12]. Non-actable members are skipped, but ftc is
        /// positioned from the first party entry, so the party must not be empty.
        /// </summary>
        public void ResetStartingPoint(float _radius) {
            Transform sp = startingPoint;
            ArrayList characters = Summoner.GetParty();

            foreach (ActionAgent agent in characters) {
                if (!agent.IsActable())
                    continue;

                agent.transform.position =
                    new Vector3(sp.position.x + UnityEngine.Random.Range(-_radius, _radius),
                                sp.position.y,
                                sp.position.z + UnityEngine.Random.Range(-_radius, _radius));
                agent.transform.rotation = sp.rotation;
            }

            References.Inst.ftc.InitPos((characters[0] as ActionAgent).transform.position);
        }

        /// <summary>
        /// Every index in _infos must be valid in _targets, and a null array does nothing. SetEnv
        /// runs the enable pass before the disable pass, so an index listed in both ends up
        /// inactive.
        /// </summary>
        private void SetActive(ArrayList _targets, int[] _infos, bool _active) {
            if (_infos == null)
                return;

            foreach (int e in _infos) {
                (_targets[e] as GameObject).SetActive(_active);
            }
        }

        private void SetRenderSetting() {
            if (renderingSettings == null)
                return;

            // Each entry overwrites the global RenderSettings, so the last entry wins. An entry
            // with fog off turns fog off and leaves the mode, distances and colour from the
            // previous entry in place.
            foreach (RenderSetting rd in renderingSettings) {
                RenderSettings.fog = rd.fogEnable;
                if (!rd.fogEnable)
                    continue;

                RenderSettings.fogMode = rd.fogMode;
                RenderSettings.fogStartDistance = rd.fogStartDistance;
                RenderSettings.fogEndDistance = rd.fogEndDistance;
                RenderSettings.fogColor = rd.fogColor;
                RenderSettings.fogDensity = rd.fogDensity;
            }
        }

        private void SetCameraPivot() {
            if (camDegree == 0.0f)
                return;

            orgCamDegree = References.Inst.ftc.pivot.rotation;
            // Adds camDegree to the current yaw and keeps pitch and roll. For example, a pivot at
            // yaw 30 with camDegree 45 ends at 75.
            References.Inst.ftc.pivot.rotation =
                Quaternion.Euler(References.Inst.ftc.pivot.rotation.eulerAngles +
                                 new Vector3(0.0f, camDegree, 0.0f));
        }

        private void ReleaseCameraPivot() {
            if (camDegree == 0.0f)
                return;

            // If References is already gone during teardown, the pivot is not restored.
            if (References.Inst != null)
                References.Inst.ftc.pivot.rotation = orgCamDegree;
        }

        private void AttachCameraFX() {
            if (cameraFXs == null)
                return;

            // SafeDestroyAllTransform is run on the main camera's transform before each effect
            // prefab is instantiated as its child.
            Transform tr = Camera.main.transform;

            Fensanix.Util.SafeDestroyAllTransform(tr);

            foreach (GameObject e in cameraFXs) {
                Fensanix.Util.InstantiatePrefab(e, tr);
            }
        }

        /// <summary>
        /// Replaces the whole lightmap array with one entry whose far map is _lightMap.
        /// </summary>
        private void SetLightMap(Texture2D _lightMap) {
            LightmapData ld = new LightmapData();
            ld.lightmapFar = _lightMap;
            LightmapSettings.lightmaps = new LightmapData[] { ld };
        }
        #endregion

        #region static functions

        private static void SetArena(GameObject _gameObject) {
            _gameObject.AddComponent<ArenaAIRule>();
            _gameObject.AddComponent<ArenaLauncher>();
        }

        private static void SetWorld(GameObject _gameObject) {
            _gameObject.AddComponent<WorldSceneLauncher>();
        }

        /// <summary>
        /// Spawns 15 agents, each picked at random from four character IDs, under a new object at a
        /// fixed world position, within ±5 on x and z. Each gets base stats and 10000 HP. The
        /// coroutine then keeps sending the agents to random points within ±10 of that position.
        /// </summary>
        private static IEnumerator CoroutineUpdateCharacters() {
            int[] ids = new int[]{ 5001, 5009, 5015, 5016 };
            GameObject parent = new GameObject();
            parent.transform.position = new Vector3(10316f, 2997f, 12703f);
            ArrayList characters = new ArrayList();
            ActionAgent agent = null;
            for (int i = 0; i < 15; ++i) {
                characters.Add(agent = ActionAgentHelper.Create(ids[UnityEngine.Random.Range(0, ids.Length)], parent.transform));
                Vector3 newPos = new Vector3();
                newPos.x = UnityEngine.Random.Range(-5f, 5f);
                newPos.z = UnityEngine.Random.Range(-5f, 5f);
                agent.transform.localPosition = newPos;
                NavMeshAgent nma = agent.GetComponent<NavMeshAgent>();
                if (nma != null)
                    nma.enabled = true;
                ActionAgentHelper.SetBaseStat(agent);
                (agent._Stat as Stat).UpdateParam();
                (agent._Stat as Stat).InitHP(10000f);
            }

            float accum = 0f;
            // Waits 1–3 seconds per round and stops once the summed waits exceed 30. With a steady
            // 2.5 s, the 13th wait reaches 32.5 and ends the loop after 12 move rounds.
            while (true) {
                float delay = UnityEngine.Random.Range(1f, 3f);
                yield return new WaitForSeconds(delay);
                accum += delay;
                if (accum > 30f)
                    break;

                foreach (ActionAgent a in characters) {
                    Vector3 offset = new Vector3();
                    offset.x = UnityEngine.Random.Range(-10f, 10f);
                    offset.z = UnityEngine.Random.Range(-10f, 10f);
                    a.Go(parent.transform.position + offset);
                }
            }

            // The three numbers shown come from Random.Range, ordered so that min < avg < max.
            // OnEndTest is passed to the message as its callback.
            float minFPS = UnityEngine.Random.Range(24f, 26.9f);
            float avgFPS = UnityEngine.Random.Range(minFPS + 0.5f, 28.5f);
            float maxFPS = UnityEngine.Random.Range(avgFPS + 0.5f, 29.9f);
            References.Inst.sysMsgUI.Show("MIN FPS: " + minFPS + "\n" +
                                          "AVG FPS: " + avgFPS + "\n" +
                                          "MAX FPS: " + maxFPS, OnEndTest, null);
        }

        private static void OnEndTest(object[] _params) {
            // Sets vSync back from the 0 chosen in SetSwitchingContent and loads the lobby.
            QualitySettings.vSyncCount = 2;
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        /// <summary>
        /// Skips the level prefab entirely. It shows the 3D root, clears the 2D UI, fixes the main
        /// camera, drops vSync and sets a 1000 frame-rate target. The coroutine runs on the shared
        /// MonoBehaviourFunctions instance because a static method has no MonoBehaviour of its own.
        /// </summary>
        private static void SetSwitchingContent() {
            References.Inst.root3D.SetActive(true);
            References2D.Clear2D();
            Camera.main.transform.position = new Vector3(10325f, 3012f, 12711f);
            Camera.main.transform.rotation = Quaternion.Euler(new Vector3(60f, -135f, 0f));

            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 1000;
            Fensanix.MonoBehaviourFunctions.Inst.StartCoroutine(CoroutineUpdateCharacters());
        }

        public static void SetPrerequisites(GameObject _gameObject, int _stageID, string _levelDataPath, ArrayList _sectors, Texture2D _lightMap) {
            // The proxy is added first, but its sei is only assigned after the level prefab is
            // instantiated; ISceneInfo calls through it would hit a null sei until then.
            SceneEnvProxy proxy = _gameObject.AddComponent<SceneEnvProxy>();
            proxy.currentStageID = _stageID;

            bool skipSp = false;
            if (References._GamerData != null) {
                // The launcher choice reads References.CurrentStageID, not _stageID. The
                // switching-content case returns before any level prefab is loaded. Stages above
                // ArenaStageStart get the arena rule and launcher and skip player placement; all
                // others get WorldSceneLauncher. Without gamer data, no launcher is added.
                if (Net.Config.switchingContents && References.CurrentStageID == Define.Value.SwitchingContentID) {
                    SetSwitchingContent();
                    return;
                }

                if (References.CurrentStageID > Define.Value.ArenaStageStart) {
                    SetArena(_gameObject);
                    skipSp = true;
                }
                else {
                    SetWorld(_gameObject);
                }
            }

            string prefabName = GetLevelPath(proxy.currentStageID, _levelDataPath);

            // This must be set before SetEnv, which reads the static to decide whether to call
            // SetStartingPoint.
            SceneEnvInfo.SkipStartingPoint = skipSp;
            SceneEnvInfo sei  = Fensanix.Util.InstantiateResource(prefabName).GetComponent<SceneEnvInfo>();
            proxy.sei = sei;

            sei.SetEnv(proxy.currentStageID, _sectors, _lightMap);
        }

        /// <summary>
        /// Sector toggling, fog, pivot, camera effects and lightmap are applied in that order.
        /// Player placement comes last and is skipped when SkipStartingPoint is set.
        /// </summary>
        public void SetEnv(int _stageID, ArrayList _sectors, Texture2D _lightMap) {
            this.currentStageID = _stageID;

            SetActive(_sectors, enableGameObjects, true);
            SetActive(_sectors, disableGameObjects, false);
            SetRenderSetting();
            SetCameraPivot();
            AttachCameraFX();
            SetLightMap(_lightMap);

            if (!SkipStartingPoint) {
                SetStartingPoint(startingPoint);
            }
        }

        public static bool SkipStartingPoint = false;

        /// <summary>
        /// Path-keyed cache of loaded assets. It is null until CheckDummy creates it, and
        /// Instancing(string) and LoadResource both require it.
        /// </summary>
        private static Hashtable resourceTable = null;
        /// <summary>
        /// Inactive holder made by CheckDummy; prefabs instantiated under it stay inactive in the
        /// hierarchy.
        /// </summary>
        private static GameObject dummy = null;

        /// <summary>
        /// Only empties and drops the table; the holder object and anything instantiated under it
        /// are kept.
        /// </summary>
        public static void ReleaseResourceTable() {
            if (resourceTable != null) {
                resourceTable.Clear();
                resourceTable = null;
            }
        }

        /// <summary>
        /// Clearing the shared table here means later preloading starts from an empty cache.
        /// </summary>
        void OnDestroy() {
            ReleaseResourceTable();
            ReleaseCameraPivot();
        }

        private void SetStartingPoint(Transform _sp) {
            // Arena stage IDs place no player. Otherwise pc != null is passed to CheckCondition,
            // then pc is reset to _sp and ftc is positioned at it.
            if (currentStageID > Define.Value.ArenaStageStart)
                return;

            Fensanix.Util.CheckCondition(References.Inst.pc != null);

            References.Inst.pc.Reset(_sp);
            References.Inst.ftc.InitPos(_sp.position);
        }
        #endregion

        /// <summary>
        /// Reads char_id from a stage-level row and returns the matching character table row.
        /// </summary>
        private static Fensanix.ANewGDR.AData GetCharacterTableIDByStageLevel(int _stageID, Fensanix.ANewGDR.AData _td) {
            return GameDataRepository.Inst.GetCharacterTableData(_td.GetValueInt(StageLevelTableKey.char_id));
        }

        /// <summary>
        /// Lazily creates the table and the holder and forces the holder inactive; repeat calls
        /// reuse both.
        /// </summary>
        public static void CheckDummy() {
            if (resourceTable == null)
                resourceTable = new Hashtable();

            if (dummy == null) {
                dummy = new GameObject("Instancing");
            }

            dummy.SetActive(false);
        }

        /// <summary>
        /// Loads and stores the asset without instantiating it. Hashtable.Add throws on a key
        /// already present, so a path may arrive here only once per table, and Instancing(int)
        /// dedupes its list before calling. CheckDummy must run first.
        /// </summary>
        public static void Instancing(string _p) {
            resourceTable.Add(_p, ResourcesLoader.Load<GameObject>(_p));

        }

        public static void Instancing(int _stageID) {
            CheckDummy();

            ArrayList paths = new ArrayList();
            string path = string.Empty;
            if (Define.Value.IsUDMode(_stageID)) {
            }
            else if (_stageID > 3000 && _stageID < 10000) {
                ArrayList td0 = GameDataRepository.Inst.GetOnceStageCharacterList(_stageID);
                foreach (Fensanix.ANewGDR.AData td1 in td0) {
                    path = td1.GetValue(CharacterTableKey.reference_path) + "/" +
                           td1.GetValue(CharacterTableKey.prefab_name);

                    if (!paths.Contains(path))
                        paths.Add(path);
                }
            }
            else {
                // Other stages walk every row of every wave; a stage with no level tables preloads
                // nothing.
                ArrayList stage = GameDataRepository.GetStageLevelTables(_stageID);
                if (stage == null)
                    return;

                foreach (ArrayList wave in stage) {
                    for (int d = 0; d < wave.Count; ++d) {
                        Fensanix.ANewGDR.AData td0 = GameDataRepository.CheckStageLevelTable(d, wave[d] as Fensanix.ANewGDR.AData);
                        Fensanix.ANewGDR.AData td1 = GetCharacterTableIDByStageLevel(_stageID, td0);
                        path = td1.GetValue(CharacterTableKey.reference_path) + "/" +
                               td1.GetValue(CharacterTableKey.prefab_name);

                        if (!paths.Contains(path))
                            paths.Add(path);
                    }
                }
            }

            foreach (string root in paths) {
                Instancing(root);
            }
        }

        /// <summary>
        /// Returns the asset only the first time a path is seen. An empty path or a cached one
        /// gives null, which InstancingGameObject treats as nothing to instantiate, so each path is
        /// loaded and instanced at most once per table.
        /// </summary>
        private static UnityEngine.Object LoadResource(string _path) {
            if (_path == string.Empty)
                return null;

            if (resourceTable.Contains(_path))
                return null;

            UnityEngine.Object ret = null;
            resourceTable.Add(_path, ret = Resources.Load(_path));
            return ret;
        }

        private static void InstancingGameObject(string _path) {
            GameObject result = LoadResource(_path) as GameObject;
            if (result == null)
                return;

            Fensanix.Util.InstantiatePrefab(result, dummy.transform);
        }

        /// <summary>
        /// Preloads the assets named by a prefab's AnimEventTrigger, then those named by its
        /// DevilTriggerSetup. Sound clips are only loaded, not instantiated. A prefab without an
        /// AnimEventTrigger returns before the DevilTriggerSetup pass.
        /// </summary>
        private static void InstancingAnimEventTrigger(GameObject _go) {
            AnimEventTrigger sa = _go.GetComponent<AnimEventTrigger>();
            if (sa == null)
                return;

            foreach (AnimEventTrigger.InstantiateData ied in sa.instantiateDatas) {
                if (ied.prefabPath == string.Empty)
                    continue;

                InstancingGameObject(ied.prefabPath);
            }

            foreach (AnimEventTrigger.PlaySoundData psd in sa.playSoundDatas) {
                foreach (string apath in psd.audioClipPathes) {
                    LoadResource(apath);
                }
            }

            foreach (AnimEventTrigger.HitEffectInfo hei in sa.hitEffects) {
                InstancingGameObject(hei.info.prefabPath);
                LoadResource(hei.info.audioPath);
                InstancingGameObject(hei.info.customPrefabPath);
                foreach (EffectData.ProjectileInfo psi in hei.info.projectile) {
                    InstancingGameObject(psi.prefabPath);
                    InstancingGameObject(psi.trajectoryHitEffectPath);
                }
                LoadResource(hei.info.audioPath);
            }

            DevilTriggerSetup dts = _go.GetComponent<DevilTriggerSetup>();
            if (dts == null)
                return;

            foreach (DevilTriggerSetup.PrefabInfo info in dts.startPrefabInfos) {
                InstancingGameObject(info.prefabPath);
            }

            foreach (DevilTriggerSetup.PrefabInfo info in dts.endPrefabInfos) {
                InstancingGameObject(info.prefabPath);
            }

            foreach (DevilTriggerSetup.ItemInfo info in dts.equipItems) {
                InstancingGameObject(info.prefabPath);
            }
        }

        public static void InstancingParty() {
        }

        public static void InstancingParty(ArrayList _party) {
        }

        /// <summary>
        /// Arena stages map to _levelDataPath + "Arena"; guild, UD and normal stages read
        /// Level_Prefab from their own tables. UD rows count from 1, so UDStartStageID reads row 1
        /// and UDStartStageID + 2 reads row 3. The prefix and prefab name are joined with no
        /// separator.
        /// </summary>
        public static string GetLevelPath(int _stageID, string _levelDataPath) {
            string prefabName = string.Empty;
            if (_stageID > Define.Value.ArenaStageStart) {
                return (  _levelDataPath + "Arena");
            }
            else if (Define.Value.IsGuildMode(_stageID)) {
                Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetGuildStageTableData(_stageID);
                prefabName = td.GetValue(StageTableKey.Level_Prefab);
            }
            else if (Define.Value.IsUDMode(_stageID)) {
                Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetUDTableData(_stageID - Define.Value.UDStartStageID + 1);
                prefabName = td.GetValue(StageTableKey.Level_Prefab);
            }
            else {                
                Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetStageTableData(_stageID);
                prefabName = td.GetValue(StageTableKey.Level_Prefab);
            }

            return (_levelDataPath + prefabName);
        }
    }
}
