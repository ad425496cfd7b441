/*
 * Carries one application of a skill effect: the owning agent, the skill row, the skill-effect row
 * and optional hit-effect settings, and answers queries about them through IEffectData. Most
 * getters read the effect row by key or forward to hitEffectInfo, whose projectile getters use
 * only its first entry. OccurTarget falls back to the owner until UpdateOccurType redirects it,
 * and the targeting, validity and evasion helpers decide which objects the effect lands on.
 */
using static Fensanix.ANewGDR;
using Fensanix.Action;
using static Torvaria.Define;
//using Fensanix.KeyValue;
using System;
using UnityEngine;
namespace Torvaria
{
	public class EffectData : IEffectData
	{
		/// <summary>
		/// Inspector settings for one projectile; consumers such as GetCustomOffset read the meteor
		/// start and velocity as a spawn offset and a direction.
		/// </summary>
		[Serializable]
		public class ProjectileInfo
		{
			[Serializable]
			public class Meteor
			{
				public Vector3 start;
				public Vector3 velocity;
			}
			public string prefabPath;
			public Transform parent;
			public float radius = 0.5f;
			public float speed = 10f;
			public float length = 10f;
			public bool pierce;
			public int num = 1;
			public int degree;
			public float interval;
			public ProjectileInfo.Meteor[] meteor;
			public float trajectoryHeight;
			public float trajectoryRandomPosX;
			public float trajectoryRandomPosZ;
			public string trajectoryHitEffectPath;
		}
		[Serializable]
		public class HitEffectInfo : IHitEffectInfo
		{
			public int arrayIndex;
			public string key = string.Empty;
			public string knockBackKey;
			public string prefabPath;
			public string colorBlendingKey = "DefaultHit";
			public bool attach;
			public bool targeting = true;
			public HitEffectPos effectPos;
			public EffectAreaType areaType;
			/// <summary>
			/// Sizes of the hit area; times hitRangeScale they give GetAreaRange1 and
			/// GetAreaRange2, and ScaleObject doubles them as diameters.
			/// </summary>
			public float areaRange1 = 4f;
			public float areaRange2 = 4f;
			[HideInInspector]
			public float hitRangeScale = 1f;
			public EffectData.ProjectileInfo[] projectile;
			public string customPrefabPath;
			public int substituteSkillID;
			public string audioPath;
			public void PlaySound(AudioSource _as)
			{
				// An empty path or a disabled effect-sound setting plays nothing.
				if (this.audioPath == string.Empty)
				{
					return;
				}
				if (!References.Inst.settingData.IsEffectSound)
				{
					return;
				}
				_as.PlayOneShot((AudioClip)Resources.Load(this.audioPath));
			}
			public int GetTiming()
			{
				return this.arrayIndex;
			}
			public bool IsProjectile()
			{
				return this.projectile != null && this.projectile.Length > 0;
			}
			/// <summary>
			/// These projectile getters read projectile[0] only and expect IsProjectile to be true.
			/// </summary>
			public GameObject GetProjectilePrefab()
			{
				return Resources.Load<GameObject>(this.projectile[0].prefabPath);
			}
			public Transform GetProjectileParent()
			{
				return this.projectile[0].parent;
			}
			public int GetProjectileCount()
			{
				return this.projectile[0].num;
			}
			public float GetProjectileDegree()
			{
				return (float)this.projectile[0].degree;
			}
			public float GetProjectileInterval()
			{
				return this.projectile[0].interval;
			}
			public bool HasCustomOffset()
			{
				return this.projectile[0].meteor != null && this.projectile[0].meteor.Length > 0;
			}
			public Vector3 GetCustomOffset()
			{
				return this.projectile[0].meteor[0].start;
			}
			public Vector3 GetCustomOffsetDir()
			{
				// Only the direction of velocity is kept; its length is discarded.
				return this.projectile[0].meteor[0].velocity.normalized;
			}
			public static void ScaleObject(AnimEventTrigger.HitEffectInfo _hei, GameObject _obj)
			{
				Vector3 localScale = _obj.transform.localScale;
				// Circle and Sector scale both axes by range1 as a diameter; rectangles use range1
				// for width and range2 for depth, e.g. range1 4 and range2 2 on a unit-scaled
				// object give 8 by 4. Any other area type throws.
				switch (_hei.info.areaType)
				{
				case EffectAreaType.Circle:
				case EffectAreaType.Sector:
					localScale.x *= _hei.info.areaRange1 * 2f;
					localScale.z *= _hei.info.areaRange1 * 2f;
					break;
				case EffectAreaType.RectCenter:
				case EffectAreaType.RectEnd:
					localScale.x *= _hei.info.areaRange1 * 2f;
					localScale.z *= _hei.info.areaRange2 * 2f;
					break;
				default:
					throw new Exception();
				}
				_obj.transform.localScale = localScale;
			}
		}
		public readonly GameObject owner;
		public readonly ActionAgent actionAgent;
		/// <summary>
		/// Null unless set at construction or by UpdateOccurType; OccurTarget then returns the
		/// owner.
		/// </summary>
		private GameObject occurTarget;
		public readonly AData skillData;
		public readonly AData skillEffectData;
		public readonly EffectData.HitEffectInfo hitEffectInfo;
		public float forceTic;
		/// <summary>
		/// Shares the source's rows and hit-info object, so later changes to hitEffectInfo's fields
		/// show through both copies.
		/// </summary>
		public EffectData(EffectData _effectData)
		{
			this.owner = _effectData.owner;
			this.actionAgent = _effectData.actionAgent;
			this.occurTarget = _effectData.occurTarget;
			this.skillData = _effectData.skillData;
			this.skillEffectData = _effectData.skillEffectData;
			this.hitEffectInfo = _effectData.hitEffectInfo;
		}
		public EffectData(AActionAgent _owner, AData _skillData, AData _effectData, EffectData.HitEffectInfo _hitEffectInfo = null) : this(_owner, _skillData, _effectData, _hitEffectInfo, null)
		{
		}
		public EffectData(AActionAgent _owner, AData _skillData, AData _effectData, EffectData.HitEffectInfo _hitEffectInfo, GameObject _ot)
		{
			this.owner = _owner.gameObject;
			// actionAgent is null when the owner is an AActionAgent that is not an ActionAgent;
			// owner is set either way.
			this.actionAgent = (_owner as ActionAgent);
			this.occurTarget = _ot;
			this.skillData = _skillData;
			this.skillEffectData = _effectData;
			this.hitEffectInfo = _hitEffectInfo;
		}
		public GameObject OccurTarget
		{
			get
			{
				if (this.occurTarget != null)
				{
					return this.occurTarget;
				}
				return this.owner.gameObject;
			}
		}
		public void UpdateOccurType(GameObject _opposite)
		{
			// Area effects keep their occur target, and so do effects whose start_point is 0; any
			// other start_point moves the occur point to the opposite object.
			SkillTable.OccurType occurType = SkillTable.GetOccurType(this.skillEffectData);
			if (occurType == SkillTable.OccurType.Area)
			{
				return;
			}
			if (this.skillEffectData.GetValueInt(SkillEffectKey.start_point) == 0)
			{
				return;
			}
			this.occurTarget = _opposite;
		}
		public Vector3 EffPos
		{
			get;
			set;
		}
		public IHitEffectInfo GetHitEffectInfo()
		{
			return this.hitEffectInfo;
		}
		public GameObject GetOwner()
		{
			return this.owner.gameObject;
		}
		public AData GetSkillTableData()
		{
			return this.skillData;
		}
		public AData GetEffectTableData()
		{
			return this.skillEffectData;
		}
		public bool HasHitEffectInfo()
		{
			return this.hitEffectInfo != null;
		}
		public bool IsTargeting()
		{
			// Projectiles never target. Otherwise the effect targets when it has no hit info, when
			// area hits are turned off for the whole app, or when its hit info asks for targeting.
			return !this.IsProjectile() && (this.hitEffectInfo == null || BaseAppLauncher.LastInst.DisableAreaHit || this.hitEffectInfo.targeting);
		}
		public bool IsSelfTarget()
		{
			return this.skillEffectData.GetValueInt(SkillEffectKey.target) == 0;
		}
		public HitEffectPos GetHitEffectPos()
		{
			return this.hitEffectInfo.effectPos;
		}
		public int GetSort()
		{
			return this.skillEffectData.GetValueInt(SkillEffectKey.sort);
		}
		public int GetSortLV()
		{
			return this.skillEffectData.GetValueInt(SkillEffectKey.lv);
		}
		public int GetRepeat()
		{
			return this.skillEffectData.GetValueInt(SkillEffectKey.repeat);
		}
		public float GetTic()
		{
			// A positive forceTic wins; zero or negative falls back to the table tic.
			if (this.forceTic > 0f)
			{
				return this.forceTic;
			}
			return this.skillEffectData.GetValueSingle(SkillEffectKey.tic);
		}
		public int GetID()
		{
			return this.skillEffectData.GetValueInt(SkillEffectKey.id);
		}
		public EffectAreaType GetAreaType()
		{
			return this.hitEffectInfo.areaType;
		}
		public float GetAreaRange1()
		{
			// e.g. areaRange1 4 with hitRangeScale 1.5 gives 6.
			return this.hitEffectInfo.areaRange1 * this.hitEffectInfo.hitRangeScale;
		}
		public float GetAreaRange2()
		{
			return this.hitEffectInfo.areaRange2 * this.hitEffectInfo.hitRangeScale;
		}
		public GameObject GetHitEffectPrefab(GameObject _target)
		{
			// If the target's last damage was critical, the common critical-hit effect is used
			// instead of prefabPath; the target needs an ActionAgent whose stat is a Stat.
			if (!(ActionAgent.Get(_target)._Stat as Stat).LastCriDmg)
			{
				return Resources.Load<GameObject>(this.hitEffectInfo.prefabPath);
			}
			return Resources.Load<GameObject>(Define.EffectPath.CommonEffectCriticalHit);
		}
		public bool ShallAttachHitEffect()
		{
			return this.hitEffectInfo.attach;
		}
		public GameObject GetCustomEffectPrefab()
		{
			return Resources.Load<GameObject>(this.hitEffectInfo.customPrefabPath);
		}
		public bool IsProjectile()
		{
			return this.hitEffectInfo != null && this.hitEffectInfo.projectile != null && this.hitEffectInfo.projectile.Length > 0;
		}
		public SkillRemainType1 GetSkillRemainType1()
		{
			// Without a skill row this returns the enum's default value.
			if (this.skillData == null)
			{
				return default(SkillRemainType1);
			}
			return (SkillRemainType1)this.skillData.GetValueInt(SkillTableKey.remain_type1);
		}
		public SkillRemainType2 GetSkillRemainType2()
		{
			return (SkillRemainType2)this.skillData.GetValueInt(SkillTableKey.remain_type2);
		}
		public float GetSkillRemainValue1()
		{
			return this.skillData.GetValueSingle(SkillTableKey.remain_value1);
		}
		public float GetSkillRemainValue2()
		{
			return this.skillData.GetValueSingle(SkillTableKey.remain_value2);
		}
		public EffectTargetType GetEffectTarget()
		{
			return (EffectTargetType)this.skillEffectData.GetValueInt(SkillEffectKey.target);
		}
		public float GetEffectProb()
		{
			// Finds the slot of the skill row whose effect_id holds this effect's id and returns
			// that slot's effect_control value; if the second effect_id matches, the second
			// effect_control is returned. When no slot matches, the result is 1.
			int valueInt = this.skillEffectData.GetValueInt(SkillEffectKey.id);
			for (int i = 0; i < SkillTableKey.count_effect; i++)
			{
				int valueInt2 = this.skillData.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + (i + 1));
				if (valueInt == valueInt2)
				{
					return this.skillData.GetValueSingle(SkillTableKey.effect_control + Define.String.ArraySep + (i + 1));
				}
			}
			return 1f;
		}
		public void SetHitEffectExt(GameObject _target)
		{
			if (this.hitEffectInfo.colorBlendingKey != string.Empty)
			{
				GlobalFunctions.Inst.ChangeColorBlending(_target, this.hitEffectInfo.colorBlendingKey);
			}
			if ((ActionAgent.Get(_target)._Stat as Stat).LastCriDmg)
			{
				GlobalFunctions.ShakeCamera(GlobalFunctions.CSO.criticalHit);
			}
		}
		private bool IsAbilResurrection()
		{
			// Scans the affect index slots from 1 and stops at the first 0, which ends the list;
			// meeting the value 25 before that returns true.
			for (int i = 1; i <= SkillEffectKey.count_affect; i++)
			{
				int valueInt = this.skillEffectData.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i);
				if (valueInt == 0)
				{
					break;
				}
				if (valueInt == 25)
				{
					return true;
				}
			}
			return false;
		}
		public System.Collections.ArrayList GetValidTargets(System.Collections.ArrayList _src)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			// Normally keeps only targetable objects; when the value 25 is among the affects, it
			// instead keeps agents with HP at or below zero and ignores targetability.
			if (!this.IsAbilResurrection())
			{
				foreach (GameObject gameObject in _src)
				{
					if (ActionAgent.IsTargetable(gameObject))
					{
						arrayList.Add(gameObject);
					}
				}
			}
			else
			{
				foreach (GameObject gameObject2 in _src)
				{
					ActionAgent actionAgent = ActionAgent.Get(gameObject2);
					if (actionAgent != null)
					{
						if (actionAgent._Stat.HP <= 0f)
						{
							arrayList.Add(gameObject2);
						}
					}
				}
			}
			return arrayList;
		}
		public bool CheckValid()
		{
			// The reverse of IsAbilResurrection: false exactly when the value 25 comes before the
			// first 0 slot.
			for (int i = 1; i <= SkillEffectKey.count_affect; i++)
			{
				int valueInt = this.skillEffectData.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i);
				if (valueInt == 0)
				{
					return true;
				}
				if (valueInt == 25)
				{
					return false;
				}
			}
			return true;
		}
		public bool CheckSkipHit(GameObject _target)
		{
			// Objects on the owner's own layer never evade. Otherwise a uniform roll from 0 to 1
			// that falls below the target's total EVASION counts as a dodge, so EVASION 0.2 dodges
			// about one hit in five; a dodge shows evasion text and, for allies, a block message.
			if (_target.layer == this.owner.layer)
			{
				return false;
			}
			ActionAgent actionAgent = ActionAgent.Get(_target);
			if (UnityEngine.Random.Range(0f, 1f) < (actionAgent._Stat as Stat).GetTotalValue(Stat.Parameter.ElementIndex.EVASION))
			{
				TextFX.Inst.Set(TextFX.Inst.evasion, _target.transform);
				if (actionAgent.IsAlly())
				{
					References2D.Inst.refInGameUI.hitInfoView.Show(BattleUI_HitInfo.Style.A, StringTable.Get("Ingame_MSG_Block_01"), StringTable.Get("Ingame_MSG_Block_02"));
				}
				return true;
			}
			return false;
		}
		public void PlayHitSound()
		{
			this.hitEffectInfo.PlaySound(this.owner.GetComponent<AudioSource>());
		}
		public bool CheckPlayingData()
		{
			// A reference comparison: true only while the agent is still playing this exact skill
			// row object.
			return this.actionAgent.PlayingData == this.skillData;
		}
	}
}
