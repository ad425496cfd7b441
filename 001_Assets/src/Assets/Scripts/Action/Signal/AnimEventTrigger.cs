/*
 * Holds per-key configuration arrays for sounds, spawned prefabs, camera shakes, weapon trails,
 * attack moves, hit effects, signals and animation changes, and carries them out when AE_*
 * animation events fire with a key. Every event resolves its key through GetKeyData in three
 * steps. First, CheckCondition evaluates an optional leading '@' condition. Next, a per-skill
 * substitution built in Awake replaces the key, chosen by the act_id of the skill currently
 * playing. Last, KeyData.Get finds the matching entry. When Proxy is set, gameplay lookups such as
 * the ActionAgent and its hits use that object, while visual work always stays on this GameObject.
 * hitCount is state shared by AE_Hit2Start and AE_Hit2.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using System;
using Fensanix;

namespace Torvaria {
    public class AnimEventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class PlaySoundData : KeyData
        {
            /// <summary>
            /// One path is picked at random on each play.
            /// </summary>
            public string[] audioClipPathes;

            [Range(0, 1)]
            public float volume = 1.0f;
            [Range(0, 100)]
            public float prob = 100.0f;

            /// <summary>
            /// A value above zero changes the BGM volume to changeBGMVol over this duration and
            /// starts an effect fade lasting half as long.
            /// </summary>
            public float changeBGMDur;
            [Range(0, 1)]
            public float changeBGMVol;
        }

        [System.Serializable]
        public class InstantiateData : KeyData
        {
            public string		prefabPath;
            /// <summary>
            /// When null, _Instantiate uses the target's CustomTarget.target, or else the
            /// triggering object itself.
            /// </summary>
            public Transform	parent;
            /// <summary>
            /// When true, the prefab is created under the parent with the offset. When false, it is
            /// placed in world space, facing the parent's forward, with the offset rotated into
            /// that facing.
            /// </summary>
            public bool			attach;
            public Vector3		offset = new Vector3(0, 0, 0);
            /// <summary>
            /// Zero means no TimeBomb is added, so the instance stays until something else removes
            /// it.
            /// </summary>
            public float		timeAutoDestroy = 0.0f;
        }

        [System.Serializable]
        public class TrailOption : KeyData
        {
            public string materialPath;
            public Color[] colors;
            public float time;
        }

        [System.Serializable]
        public class AttackMoveOption : KeyData
        {
            public bool inactive;

            public iTweenEx.BaseProp prop;
            /// <summary>
            /// AE_AttackMove moves the object along its forward by this much. In AE_TargetMove the
            /// sign picks between pushing the target away and pulling it in.
            /// </summary>
            public float distance;
        }

        [System.Serializable]
        public class HitEffectInfo : KeyData
        {
            /// <summary>
            /// A disabled entry makes GetHEI return null, so no hit is applied.
            /// </summary>
            public bool disable;
            public EffectData.HitEffectInfo info;
        }

        [System.Serializable]
        public class SignalInfo : KeyData
        {
            public FCHelperEX info;
        }

        [System.Serializable]
        public class PlayAnimInfo : KeyData
        {
            public string animName;
            public float animSpeed = 1.0f;
            public float fadeTime = 0.0f;
            /// <summary>
            /// When true and an ActionAgent exists, the animation goes through the
            /// ActionController's action animation processor instead of straight to the Animation.
            /// </summary>
            public bool skill = false;
        }

        [System.Serializable]
        public class AnimLoopInfo : KeyData
        {
            public float time;
        }

		/// <summary>
		/// For skill skillID, replaces the event key orgKey with substituteKey.
		/// </summary>
		[System.Serializable]
		public class SubstituteInfo
		{
			public string substituteKey;
			public string orgKey;
			public int skillID;
		}


        public PlaySoundData[]		playSoundDatas;
        public InstantiateData[]	instantiateDatas;
        public CameraShakeOption[]	cameraShakeOptions;
        public TrailOption[]		trailOptions;
		public AttackMoveOption[]	attackMoveOptions;
		public HitEffectInfo[]		hitEffects;
		public SignalInfo[]			signals;
        public PlayAnimInfo[]       playAnimInfos;
        public AnimLoopInfo[]       animLoopInfos;
		public SubstituteInfo[]		substituteInfos;

        /// <summary>
        /// AE_Hit2Start sets this to 1, and each AE_Hit2 increments it before the lookup. Start,
        /// Hit2 and Hit2 therefore read effect-table IDs for hit numbers 1, 2 and 3.
        /// </summary>
        private int hitCount = 0;

        /// <summary>
        /// Raised with a one-element array holding each newly spawned instance.
        /// </summary>
        public event Util.BaseDelegateParams eventOnInstantiate;

		/// <summary>
		/// Two levels: skillID maps to a Hashtable, which maps orgKey to substituteKey. It is
		/// filled in Awake and can be shared by reference through RefereceData.
		/// </summary>
		private Hashtable substitutes = new Hashtable();	// skillID, orgKey, substituteKey

		public static readonly char CondSep = '@';
		public static readonly char CondVarSep = ',';
		private enum CondVarType : int {
			CondVar = 0,
			OrgVar,
			Num,
		}

        /// <summary>
        /// Assigns the source's array references rather than copying the arrays, so both triggers
        /// share the same entry objects; a later ScaleHitEffect or GetHEI on either one is visible
        /// to both. playAnimInfos and animLoopInfos are not taken over.
        /// </summary>
        public void RefereceData(AnimEventTrigger _src)
        {
            this.playSoundDatas = _src.playSoundDatas;
            this.instantiateDatas = _src.instantiateDatas;
            this.cameraShakeOptions = _src.cameraShakeOptions;
            this.trailOptions = _src.trailOptions;
            this.attackMoveOptions = _src.attackMoveOptions;
            this.hitEffects = _src.hitEffects;
            this.signals = _src.signals;

            this.substituteInfos = _src.substituteInfos;
            this.substitutes = _src.substitutes;
        }
        /// <summary>
        /// Writes the scale into every HitEffectInfo entry in place, so every trigger that shares
        /// this array through RefereceData sees the change.
        /// </summary>
        public void ScaleHitEffect(float _scale)
        {
            foreach(HitEffectInfo hei in hitEffects) {
                hei.info.hitRangeScale = _scale;
            }
        }
        public GameObject Proxy { get; set; }
        private GameObject GetGameObject()
        {
            return this.GetGameObject(false);
        }
        /// <summary>
        /// Visual callers always get this GameObject. Logic callers get Proxy when it is set, and
        /// otherwise this GameObject.
        /// </summary>
        private GameObject GetGameObject(bool _forVisual)
        {
            if (_forVisual) return gameObject;
            if (Proxy != null) return Proxy;
            return gameObject;
        }

		/// <summary>
		/// Returns the inner table for the skill, creating and registering an empty one on first
		/// use.
		/// </summary>
		private Hashtable GetSubsTableWithSkillID(int _skillID)
		{
			if(true == substitutes.Contains(_skillID)) {
				return substitutes[_skillID] as Hashtable;
			}

			Hashtable subsTable = new Hashtable();

			substitutes.Add(_skillID, subsTable);

			return subsTable;
		}
		private ArrayList GetSubsListWithOrgKey(Hashtable _table, string _orgKey)
		{
			if(true == _table.Contains(_orgKey)) {
				return _table[_orgKey] as ArrayList;
			}

			ArrayList subsList = new ArrayList();

			_table.Add(_orgKey, subsList);

			return subsList;
		}

		/// <summary>
		/// For each SubstituteInfo, registers orgKey to substituteKey under its skill. A repeated
		/// orgKey for the same skill fails the check, which names this object; if execution goes
		/// on, Hashtable.Add throws on the duplicate key.
		/// </summary>
		private void SetSubstitutes()
		{
			if(null == substituteInfos) return;

			foreach(SubstituteInfo info in substituteInfos) {
				Hashtable subsTable = GetSubsTableWithSkillID(info.skillID);
				Util.CheckCondition(false == subsTable.Contains(info.orgKey), GetGameObject().name);

				subsTable.Add(info.orgKey, info.substituteKey);
			}
		}
		/// <summary>
		/// Returns false and leaves _substutite untouched when either the skill or the key has no
		/// entry.
		/// </summary>
		private bool GetSubstituteInfo(int _skillID, string _orgKey, ref string _substutite)
		{
			if(false == substitutes.Contains(_skillID)) return false;

			Hashtable subsTable = substitutes[_skillID] as Hashtable;
			if(false == subsTable.Contains(_orgKey)) return false;

			_substutite = subsTable[_orgKey] as string;

			return true;
		}
		/// <summary>
		/// Builds the substitution table before any animation event can look up a key.
		/// </summary>
		void Awake()
		{
			SetSubstitutes();
		}

		private T GetKeyData<T>(T[] _srcs, string _key)						where T : KeyData	{ return GetKeyData<T>(_srcs, _key, null); }
		/// <summary>
		/// A condition that fails yields an empty key and therefore null. With no table passed, the
		/// skill data comes from the agent's PlayingData. A matching substitute is looked up in
		/// place of the key, with no fallback to the original. For example, if act_id 12 maps Atk
		/// to Atk_B, the key Atk returns the entry keyed Atk_B.
		/// </summary>
		private T GetKeyData<T>(T[] _srcs, string _key, ANewGDR.AData _skillTable)	where T : KeyData
		{
			string cond_key = CheckCondition(_key);

			if(cond_key == string.Empty)
				return null;

			ANewGDR.AData skill_table = _skillTable;

			if(null == skill_table) {
                ActionAgent agent = ActionAgent.Get(GetGameObject());
				if(null != agent) skill_table = agent.PlayingData;
			}

			if(null != skill_table) {
				int skill_id = skill_table.GetValueInt(SkillTableKey.act_id);
				string subs_key = string.Empty;

				if(true == GetSubstituteInfo(skill_id, cond_key, ref subs_key)) {
					return KeyData.Get<T>(_srcs, subs_key);
				}
			}

			return KeyData.Get<T>(_srcs, cond_key);
		}
        /// <summary>
        /// Builds the key from the skill's animation_name, Define.String.ArraySep and "Hit", and
        /// resolves it with this skill table instead of the agent's current one.
        /// </summary>
        public AnimEventTrigger.HitEffectInfo GetHitEffectInfo(ANewGDR.AData _skillTable)
        {
            string animName = _skillTable.GetValue(SkillTableKey.animation_name);

            return GetKeyData(hitEffects, animName + Define.String.ArraySep + "Hit", _skillTable);
        }

        public AnimEventTrigger.HitEffectInfo GetHitEffectInfo(string _key)
        {
            return GetKeyData(hitEffects, _key);
        }

		public static string[] SplitCondition(string _cond)
		{
            return _cond.Replace(CondSep.ToString(), string.Empty).Split(CondVarSep);
		}

		/// <summary>
		/// Converts every element except the last to an int. ["3", "5", "Atk"] gives [3, 5]; a
		/// non-numeric element makes Convert.ToInt32 throw.
		/// </summary>
		private ArrayList ParseSkillIDs(string[] _values)
		{
			int end = _values.Length - 1;

			ArrayList list = new ArrayList();

			for(int i = 0; i < end; ++i) {
				list.Add(Convert.ToInt32(_values[i]));
			}

			return list;
		}

        /// <summary>
        /// Passes only when an agent with playing data exists and its act_id is among the listed
        /// IDs.
        /// </summary>
        private bool CheckSkillCondition(string[] _values)
        {
            ActionAgent agent = ActionAgent.Get(GetGameObject());
            if (null == agent || null == agent.PlayingData) return false;

            int skill_id = agent.PlayingData.GetValueInt(SkillTableKey.act_id);
            ArrayList list = ParseSkillIDs(_values);

            return list.Contains(skill_id);
        }

        /// <summary>
        /// For the named devil and normal conditions, the real key is the second element.
        /// </summary>
        private string ReturnRealCondition(bool _cond, string[] _values)
        {
            return _cond ? _values[1] : string.Empty;
        }

		/// <summary>
		/// A key without the leading '@' comes back unchanged. The devil condition returns the key
		/// when References.Inst is missing, and otherwise only when this logic object is the
		/// player's object and its DevilTrigger reports Devil. The normal condition is the mirror
		/// image: it returns the key when no player is involved, and holds it back only when the
		/// player's own trigger reports Devil. Any other name is read as a list of skill IDs, and
		/// the last element is returned when the playing skill is among them.
		/// </summary>
		private string CheckCondition(string _key)
        {
            const bool d = true;

            if (_key[0] != CondSep)
            {
                return _key;
            }

            string[] values = SplitCondition(_key);
            
            string	cond_name = values[0];

            if (cond_name == Define.String.AET_CondDevil)
            {
                if (null == References.Inst)
                {
                    return ReturnRealCondition(true, values);
                }

                if (null == References.Inst.pc.PlayerGameObject)
                {
                    return string.Empty;
                }

                if (null == References.Inst.pc._DevilTrigger)
                {
                    return string.Empty;
                }
                else if (References.Inst.pc.PlayerGameObject != GetGameObject())
                {
                    return string.Empty;
                }

                return ReturnRealCondition(References.Inst.pc._DevilTrigger.Devil == d, values);
            }
            else if (cond_name == Define.String.AET_CondNormal)
            {
                if (null == References.Inst)
                {
                    return ReturnRealCondition(true, values);
                }

                if (null == References.Inst.pc.PlayerGameObject)
                {
                    return values[1];
                }

                if (null == References.Inst.pc._DevilTrigger)
                {
                    return values[1];
                }

                if (References.Inst.pc.PlayerGameObject != GetGameObject())
                {
                    return values[1];
                }

                return ReturnRealCondition(!(References.Inst.pc._DevilTrigger.Devil == d), values);
            }

            return CheckSkillCondition(values) ? values[values.Length - 1] : string.Empty;
        }

        /// <summary>
        /// Requires an actable agent. Without a Proxy, the agent must also have playing data.
        /// </summary>
        private bool CheckValid(ActionAgent _agent)
        {
            if(null == _agent || false == _agent.IsActable()) return false;
            if(null == Proxy && null == _agent.PlayingData) return false;

            return true;
        }

        //---

        public void AE_PlaySound(string _key)
        {
            // The effect-sound setting gates all sound, including the BGM change below.
            if(false == References.Inst.settingData.IsEffectSound) return;

            PlaySoundData data = GetKeyData(playSoundDatas, _key);
            if(null == data) return;

            // With prob 30 the clip plays only when the random draw in [0, 100] is 30 or less,
            // which is about 30% of calls.
            if(data.prob < 100 && data.prob < UnityEngine.Random.Range(0f, 100f)) return;

            // The int overload of Random.Range excludes its upper bound, so any path index can be
            // chosen.
            audio.PlayOneShot(Resources.Load<AudioClip>(data.audioClipPathes[UnityEngine.Random.Range(0, data.audioClipPathes.Length)]), data.volume);

            if(data.changeBGMDur > 0) 
            {
                References.Inst.bgmPlayer.ChangeVolume(data.changeBGMVol, data.changeBGMDur);

                if(false == References.Inst.settingData.IsEffectSound) return;
                References.FadeOutInFXS(data.changeBGMDur / 2);
            }
        }

        private static void OnRestoreEffectSound(object[] _params)
        {
            References.Inst.settingData.IsEffectSound = true;
        }

        /// <summary>
        /// Among the parent's direct children, finds those whose name without "(Clone)" equals the
        /// prefab's file name and that contain a ParticleSystem. Each one is deactivated at once
        /// and destroyed afterwards; targets are gathered first so the child list is not changed
        /// during iteration.
        /// </summary>
        private void CheckDestroySameFX(Transform _parent, InstantiateData _id)
        {
            if (null != _parent)
            {
                ArrayList destroyTargets = new ArrayList();
                
                foreach (Transform tr in _parent)
                {
                    string name = tr.gameObject.name.Replace("(Clone)", string.Empty);
                    if(name == Path.GetFileName(_id.prefabPath))          //이펙트 이름으로 비교하기
                    {
                        ParticleSystem particle = tr.gameObject.GetComponentInChildren<ParticleSystem>();
                        if (null != particle)
                        {
                            tr.gameObject.SetActive(false);
                            
                            destroyTargets.Add(tr.gameObject);
                        }
                    }
                }

                foreach (GameObject obj in destroyTargets)
                {
                    Destroy(obj);
                }
            }
        }


        /// <summary>
        /// Returns early when the key has no entry or the prefab path is empty. Any earlier copy of
        /// the same effect on the parent is cleared before a new one spawns.
        /// </summary>
        private void _Instantiate(GameObject _target, string _key)
        {
            InstantiateData data = GetKeyData(instantiateDatas, _key);
            if(null == data) return;

            if(data.prefabPath == string.Empty) return;

            Transform parent = data.parent;
            if (parent == null)
            {
                CustomTarget ct = _target.GetComponent<CustomTarget>();
                if (ct != null)
                {
                    parent = ct.target.transform;
                }
                else
                {
                    parent = _target.transform;
                }
            }

            CheckDestroySameFX(parent, data);
            
            // Hides the component's own gameObject property inside this method, so from here on
            // gameObject means the new instance.
            GameObject gameObject = null;

			if(true == data.attach) {
				gameObject = Util.InstantiateResource(data.prefabPath, parent, data.offset);
			}
			else {
				gameObject = Util.InstantiateResource(data.prefabPath);
				gameObject.transform.forward = parent.transform.forward;
				// The offset is rotated into the parent's facing; an offset of (0, 0, 1) places
				// the instance one unit in front of the parent.
				gameObject.transform.position = parent.transform.position + (Quaternion.LookRotation(gameObject.transform.forward) * data.offset);
			}


			if(null != eventOnInstantiate) {
				eventOnInstantiate.Invoke(new object[] { gameObject });
			}

			if(0 == data.timeAutoDestroy) return;

            TimeBomb timeBomb = gameObject.AddComponent<TimeBomb>();
            timeBomb.time = data.timeAutoDestroy;
        }

		public void AE_Instantiate(string _key)
		{
            // Always spawns relative to this GameObject, even when a Proxy is set.
            _Instantiate(GetGameObject(true), _key);
		}

		public void AE_ShakeMainCamera(string _key)
		{
			CameraShakeOption shake = GetKeyData(cameraShakeOptions, _key);
			if(null == shake) return;

			GlobalFunctions.ShakeCamera(shake);
		}
		private void ChangeTrailOption(object _param)
		{
			// The receiver for the forwarded array layout: param[0] is the sender GameObject and
			// param[1] is the key.
			object[] param = _param as object[];
			GameObject target = param[0] as GameObject;
			string key = (string)param[1];

			_ChangeTrailOption(target, key);
		}
		private void _ChangeTrailOption(GameObject _target, string _key)
		{
			TrailOption option = GetKeyData(trailOptions, _key);
			if(null == option) return;

			// Each MeleeWeaponTrail under the target gets the same material, colors and lifetime.
			MeleeWeaponTrail[] meleeWeaponTrails = _target.GetComponentsInChildren<MeleeWeaponTrail>();
			foreach(MeleeWeaponTrail meleeWeaponTrail in meleeWeaponTrails) {
				meleeWeaponTrail.Mat = Resources.Load<Material>(option.materialPath);
				meleeWeaponTrail.Colors = option.colors;
				meleeWeaponTrail.LifeTime = option.time; 
			}
		}
		public void AE_ChangeTrailOption(string _key)
		{
			_ChangeTrailOption(GetGameObject(true), _key);
		}

        /// <summary>
        /// Returns null when the entry is missing or disabled. It writes the requested key, before
        /// any substitution, into the shared info object that is passed on to hits.
        /// </summary>
        private AnimEventTrigger.HitEffectInfo GetHEI(string _key)
        {
			AnimEventTrigger.HitEffectInfo hei = GetKeyData<AnimEventTrigger.HitEffectInfo>(hitEffects, _key);
			if(null == hei) return null;
            if (hei.disable) return null;

			hei.info.key = _key;

            return hei;
        }
		private void _Hit(ActionAgent _attacker, string _key)
        {
            AnimEventTrigger.HitEffectInfo hei = GetHEI(_key);
			if(null == hei) return;

            if (null == (_attacker.GetAC() as ActionController).PlayingData)
            {
            }

            _attacker.Hit(hei.info);
        }
		/// <summary>
		/// The receiver for ASendToAET's forwarded Hit: the attacker is the sender object, not this
		/// trigger's object.
		/// </summary>
		private void Hit(object _param)
		{
			object[] param = _param as object[];
            ActionAgent attacker = ActionAgent.Get(param[0] as GameObject);
			if(false == CheckValid(attacker)) return;

            _Hit(attacker, (string)param[1]);
		}
		public virtual void AE_Hit(string _key)
		{
            ActionAgent attacker = ActionAgent.Get(GetGameObject());
			if(false == CheckValid(attacker)) return;

            _Hit(attacker, _key);
		}

		/// <summary>
		/// hitCount is reset before the hit entry is looked up, so a missing or disabled first hit
		/// still restarts the count. The effect row comes from the skill table at hit number 1.
		/// </summary>
		public void AE_Hit2Start(string _key)
		{
            ActionAgent attacker = ActionAgent.Get(GetGameObject());
			if(false == CheckValid(attacker)) return;

			hitCount = 1;

            AnimEventTrigger.HitEffectInfo hei = GetHEI(_key);
			if(null == hei) return;

            ANewGDR.AData skillTable = attacker.GetActionData(hei.info);
            ANewGDR.AData effectTableData = ActionSemantics.Inst.GetEffectTableData(ActionSemantics.Inst.GetEffectTableDataID(skillTable, hitCount));

			attacker.SetEffect(new EffectData(attacker, skillTable, effectTableData, hei.info), null);
		}
		public void AE_Hit2(string _key)
		{
            ActionAgent attacker = ActionAgent.Get(GetGameObject());
			if(false == CheckValid(attacker)) return;

            AnimEventTrigger.HitEffectInfo hei = GetHEI(_key);
			if(null == hei) return;

            ANewGDR.AData skillTable = attacker.GetActionData(hei.info);
            // hitCount rises only after both the validity and entry checks pass; for example,
            // Start followed by two Hit2 calls reads hit numbers 2 and 3.
            ANewGDR.AData effectTableData = ActionSemantics.Inst.GetEffectTableData(ActionSemantics.Inst.GetEffectTableDataID(skillTable, ++hitCount));

			attacker.SetEffect(new EffectData(attacker, skillTable, effectTableData, hei.info), null);
		}

		public void MoveTo(ActionAgent _target, Vector3 _dir, string _key)
		{
			// Does nothing when the entry is missing or marked inactive.
			AnimEventTrigger.AttackMoveOption option = GetKeyData(attackMoveOptions, _key);
			if(null == option || option.inactive) return;

			MoveTo(_target, _dir, option.prop, option.distance);
		}

		/// <summary>
		/// Stops the target's motor so it does not fight the tween. With the target at (0, 0, 0),
		/// dir (0, 0, 1) and distance 3, the tween goes to (0, 0, 3).
		/// </summary>
		private void MoveTo(ActionAgent _target, Vector3 _dir, iTweenEx.BaseProp _prop, float _distance)
		{
			_target.Motor.Stop();
			
			Vector3 goalPos = _target.transform.position + (_dir * _distance);

            iTweenEx.Macro.MoveTo(_target.gameObject, _prop, goalPos, false);
		}

		// method for animation event
		public void AE_AttackMove(string _key)
		{
            // Moves this visual object along its own forward.
            ActionAgent agent = ActionAgent.Get(GetGameObject(true));

			MoveTo(agent, GetGameObject(true).transform.forward, _key);
		}
		// method for animation event
		public void AE_TargetMove(string _key)
		{
			// With a positive distance, the target is pushed that far along the attacker-to-target
			// direction. Otherwise it ends at attacker position minus direction times distance.
			// For example, with the attacker at the origin, the target at (0, 0, 5) and distance
			// -2, the target tweens back to (0, 0, 2); with a distance of 0 it lands on the
			// attacker.
			AnimEventTrigger.AttackMoveOption option = GetKeyData(attackMoveOptions, _key);
			if(null == option || option.inactive) return;

			ActionAgent agent = ActionAgent.Get(GetGameObject());

			if(null == agent.Target) return;

			Vector3 nowRelatedPos = (agent.Target.transform.position - agent.transform.position);

			if(option.distance > 0) {
				MoveTo(ActionAgent.Get(agent.Target), nowRelatedPos.normalized, option.prop, option.distance);
			}
			else {
				MoveTo(ActionAgent.Get(agent.Target), -nowRelatedPos.normalized, option.prop, nowRelatedPos.magnitude + option.distance);
			}
		}

		public void AE_NextCombo()
		{
			// Passes CheckValid before advancing the combo on the agent's ActionController.
			ActionAgent agent = ActionAgent.Get(GetGameObject());
			if(false == CheckValid(agent)) return;

            (agent.GetAC() as ActionController).NextCombo();
		}

		public void AE_SendSignals(string _key)
		{
			AnimEventTrigger.SignalInfo signal = GetKeyData(signals, _key);
			if(null == signal) return;

			// The matched entry's helper fires its signals directly; no agent is involved.
			signal.info.Call();
		}

        public void AE_PlayAnim(string _key)
        {
            AnimEventTrigger.PlayAnimInfo info = GetKeyData(playAnimInfos, _key);
            if (null == info) return;

            // Three routes: through the skill action processor, through the agent's animation
            // wrapper, or through this object's own Animation component when there is no agent.
            ActionAgent actionAgent = ActionAgent.Get(GetGameObject(true));
            if (info.skill && null != actionAgent)
            {
                (actionAgent.GetAC() as ActionController)._ActionAnimProcessor.SetAction(info.animName, info.fadeTime, info.animSpeed);
            }
            else if (null != actionAgent)
            {
                // The agent path changes speed only when it differs from 1, while the fallback
                // path below always sets it.
                if (info.animSpeed != 1.0f)
                {
                    actionAgent.animation.SetAnimSpeed(info.animName, info.animSpeed);
                }

                if (info.fadeTime > 0)
                {
                    actionAgent.animation.CrossFade(info.animName, info.fadeTime);
                }
                else
                {
                    actionAgent.animation.Play(info.animName);
                }
            }
            else
            {
                Animation anim = GetComponent<Animation>();

                // The named clip must exist on the Animation component, because the indexer is
                // used without a check.
                anim[info.animName].speed = info.animSpeed;

                if (info.fadeTime > 0)
                {
                    anim.CrossFade(info.animName, info.fadeTime);
                }
                else
                {
                    anim.Play(info.animName);
                }
            }
        }

        public void AE_AnimLoop(string _key)
        {
            AnimEventTrigger.AnimLoopInfo info = GetKeyData(animLoopInfos, _key);
            if (null == info) return;

            ActionAgent actionAgent = ActionAgent.Get(GetGameObject(true));

            if (null != actionAgent)
            {
                // Jumps the agent's animation to the configured time; with no agent, nothing
                // happens.
                actionAgent.animation.SetTime(info.time);
            }
        }
	}
}
