/*
 * Spawns, tracks and removes the visual effects for ability states on game objects, through one
 * scene-wide instance of this component. Each effect kind passes Set and Release through BaseFX to
 * its FXInfo entries. Attachable creates a prefab instance and records it per target in a
 * reference-counted Instances table, and Scalable can then resize it. Awake must run before any
 * static member is used, because TimeBomb and both generator methods read the singleton.
 * BloodSucking sends a projectile along a tween, and the tween's completion callback on this
 * component destroys the projectile and may apply the heal effect to the receiver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria {
public class AbilityFX : MonoBehaviour {
	/// <summary>
	/// While positive, every new Attachable instance gets a TimeBomb component with this time. Zero
	/// turns it off.
	/// </summary>
	private float timeBomb = 0f;

	[System.Serializable]
	public class Untouchable : ISetable { // 무적 (직접 컬러 블렌딩)
		public string key;
		/// <summary>
		/// Stays 0 until Init is called, so Init has to run before Set.
		/// </summary>
		private float life;

		public void Init (float _life) {
			life = _life;
		}

		public void Set (GameObject _target) {
			GlobalFunctions.Inst.ChangeColorBlending(_target, key, life);
		}
	}

	public Untouchable untouchable;
	public BaseFX invincible; // 무적 (이펙트 첨부)
	public BloodSucking bloodSucking; // 생피 흡수
	public BloodSucking sacrifice; // 자기 희생
	public Aura auraAlly; // 아군 오라
	public Aura auraEnemy; // 적군 오라
	public BaseFX solid; // 단단한
	public BaseFX paralysis; // 저림
	public BaseFX stun; // 기절
	public BaseFX goodIncapacitation; // 좋은 상태 이상
	public BaseFX badIncapacitation; // 안좋은 상태 이상
	public BaseFX damageReduction; // 데미지 경감
	public TargetEffect absorb; // 흡수
	public HitEffect reflection; // 반사
	public BaseFX provocationAlly; // 도발 (아군)
	public BaseFX provocationEnemy; // 도발 (적군)
	public BaseFX exclamation; // 느낌표
	public BaseFX silence; // 봉인

	/// <summary>
	/// Assigned in Awake. If several copies exist, the last one to wake replaces the others.
	/// </summary>
	private static AbilityFX instAbilityFX = null;
	public static AbilityFX Inst {
		get { return instAbilityFX; }
	}
	public static float TimeBomb {
		get { return instAbilityFX.timeBomb; }
	}
	public static void StartTimeBombGenerator (float _timeBomb) {
		instAbilityFX.timeBomb = _timeBomb;
	}
	public static void EndTimeBombGenerator () {
		instAbilityFX.timeBomb = 0f;
	}

	/// <summary>
	/// Maps each target to one live effect object and counts how many Adds are still unreleased.
	/// </summary>
	public class Instances {
		private class GameObjectInfo {
			public GameObject go;
			public int count;

			/// <summary>
			/// A different object destroys the one it replaces, but the count still rises. For
			/// example, Add A then Add B gives count 2 with only B alive, and one Remove leaves B
			/// in place.
			/// </summary>
			public void Set (GameObject _go) {
				if (go != null && go != _go) {
					go.SetActive(false);
					GameObject.Destroy(go);
				}
				go = _go;
				++count;
			}

			/// <summary>
			/// The object is destroyed only when the count reaches zero. A count below zero fails
			/// the CheckCondition call.
			/// </summary>
			public void Remove () {
				--count;
				Util.CheckCondition(0 <= count);
				if (0 < count) return;

				if (go != null) {
					go.SetActive(false);
					GameObject.Destroy(go);
				}
			}
		}

		private Hashtable instances = new Hashtable();

		public GameObject Get (GameObject _target) {
			if (!instances.Contains(_target)) return null;
			return (instances[_target] as GameObjectInfo).go;
		}
		public void Add (GameObject _target, GameObject _instance) {
			GameObjectInfo info = null;
			if (!instances.Contains(_target)) {
				instances.Add(_target, info = new GameObjectInfo());
			} else {
				info = instances[_target] as GameObjectInfo;
			}
			info.Set(_instance);
		}
		public void Remove (GameObject _target) {
			if (!instances.Contains(_target)) {
				Debug.LogWarning("No target: " + _target.name);
				return;
			}
			GameObjectInfo info = instances[_target] as GameObjectInfo;
			info.Remove();
			// The entry is dropped at zero so the next Add for this target starts a new count at
			// 1.
			if (info.count == 0) instances.Remove(_target);
		}
		/// <summary>
		/// Only forgets the entries. The effect objects are not deactivated or destroyed.
		/// </summary>
		public void Clear () {
			instances.Clear();
		}
	}

	[System.Serializable]
	public class Attachable : ISetable, IReleasable {
		public enum AttachType {
			Ground,
			Center,
			Top,
		}

		public AttachType attachType;
		public GameObject prefab;

		public bool attach = true;

		public Instances instances = new Instances();

		private Transform GetParent (GameObject _target) {
			if (attachType == AttachType.Ground) return _target.transform;

			// Without ABaseObjSetup, Center and Top fall back to the target itself. setup.center
			// or setup.top may still be null, and Set handles that.
			ABaseObjSetup setup = _target.GetComponent<ABaseObjSetup>();
			if (setup == null) return _target.transform;
			if (attachType == AttachType.Center) return setup.center;
			if (attachType == AttachType.Top) return setup.top;

			// Reached only for an AttachType value outside the three declared ones.
			throw new System.Exception();
		}

		public void Set (GameObject _target) {
			Transform parent = GetParent(_target);

			GameObject inst = null;
			// Attached instances are parented under the chosen transform. Detached ones copy the
			// position and facing of the parent, or of the target when the parent is null, once.
			if (attach && parent != null) {
				inst = Util.InstantiatePrefab(prefab, parent);
			} else {
				inst = GameObject.Instantiate(prefab) as GameObject;
				if (parent == null) {
					inst.transform.position = _target.transform.position;
					inst.transform.forward = _target.transform.forward;
				} else {
					inst.transform.position = parent.position;
					inst.transform.forward = parent.forward;
				}
			}
			if (TimeBomb > 0f) inst.AddComponent<TimeBomb>().time = TimeBomb;

			// Every Set must be matched by a Release on the same target, or the instance is never
			// destroyed.
			instances.Add(_target, inst);
		}

		public void Release (GameObject _target) {
			instances.Remove(_target);
		}
	}

	[System.Serializable]
	public class Scalable : ISetable {
		public bool scale;

		private GameObject instance;

		/// <summary>
		/// Must receive the instance before Set. FXInfo passes the one just added.
		/// </summary>
		public void Init (GameObject _instance) {
			instance = _instance;
		}

		public void Set (GameObject _target) {
			if (!scale) return;

			// Cancels the target's own scale, then scales by the collider's half-width. For
			// example, localScale (2,2,2) with extents.x 1.5 gives local 0.75, which is world 1.5
			// when the instance sits directly under the target.
			Vector3 inverseScale = new Vector3(1f / _target.transform.localScale.x, 1f / _target.transform.localScale.y, 1f / _target.transform.localScale.z);
			float size = _target.collider.bounds.extents.x;
			instance.transform.localScale = inverseScale * size;
		}
	}

	[System.Serializable]
	public class FXInfo : ISetable, IReleasable {
		public Attachable attach;
		public Scalable scale;

		public void Set (GameObject _target) {
			// With no prefab nothing is added, so a later Release for this target only logs the
			// missing-target warning.
			if (attach.prefab == null) return;

			attach.Set(_target);
			scale.Init(attach.instances.Get(_target));
			scale.Set(_target);
		}

		public void Release (GameObject _target) {
			attach.Release(_target);
		}

		public void Clear () {
			attach.instances.Clear();
		}
	}

	[System.Serializable]
	public class BaseFX : ISetable, IReleasable {
		public FXInfo[] fxs;

		/// <summary>
		/// Returns one element per FXInfo, in order, with null where that entry has no instance for
		/// the target.
		/// </summary>
		public ArrayList GetGameObjects (GameObject _target) {
			ArrayList list = new ArrayList();
			foreach (FXInfo info in fxs) {
				list.Add(info.attach.instances.Get(_target));
			}
			return list;
		}

		public void Set (GameObject _target) {
			foreach (FXInfo info in fxs) info.Set(_target);
		}

		public void Release (GameObject _target) {
			foreach (FXInfo info in fxs) info.Release(_target);
		}

		public void Clear () {
			foreach (FXInfo info in fxs) info.attach.instances.Clear();
		}
	}

	[System.Serializable]
	public class BloodSucking : ISetable {
		[System.Serializable]
		public class TweenInfo {
			public iTween.EaseType easeType;
			public float speed;
			public Vector3[] path;
			
			private Vector3 start = new Vector3();
			private Vector3 dest = new Vector3();
			private Vector3[] destPath;

			/// <summary>
			/// Path points are offsets in a frame facing the destination, with x mirrored half the
			/// time so the arc bends left or right. The destination is appended, so 2 path points
			/// give 3 waypoints.
			/// </summary>
			private Vector3[] GetPath (Vector3 _start) {
				Vector3 destDir = (dest - _start).normalized;

				bool invert = Random.Range(0, 2) == 0;
				
				Vector3[] temp = new Vector3[path.Length + 1];
				for (int i = 0; i < path.Length; ++i) {
					Vector3 p = path[i];
					if (invert) p.x = -p.x;
					temp[i] = _start + Quaternion.LookRotation(destDir) * p;
				}
				temp[path.Length] = dest;

				return temp;
			}

			private void Init (Vector3 _dest) {
				this.dest = _dest;
			}

			private void Move (GameObject _target, object _params) {
				// The path starts from the source object's transform position. The projectile
				// itself was placed at the source's center.
				destPath = GetPath(start = ((_params as object[])[0] as GameObject).transform.position);
				// When the move ends, iTween calls OnCompleteAbsorb on the singleton with the same
				// parameter array.
				iTween.MoveTo(
					_target,
					iTween.Hash(
						"path", destPath,
						"easetype", easeType,
						"speed", speed,
						"oncomplete", "OnCompleteAbsorb",
						"oncompletetarget", Inst.gameObject,
						"oncompleteparams", _params
					)
				);
			}

			public void Set (GameObject _fx, Vector3 _dest, object _params) {
				Init(_dest);
				Move(_fx, _params);
			}
		}

		public TweenInfo moveProp;
		public GameObject absorb;
		public BaseFX heal;

		private bool skipHeal = false;

		private GameObject start;

		/// <summary>
		/// _params[0] is the source object and an optional bool in _params[1] skips the heal. These
		/// values persist, so call Init before each Set.
		/// </summary>
		public void Init (params object[] _params) {
			start = _params[0] as GameObject;
			if (_params.Length > 1) skipHeal = (bool)_params[1];
			else skipHeal = false;
		}
		private Vector3 GetPos (GameObject _target) {
			Vector3 pos = _target.transform.position;
			ABaseObjSetup setup = _target.GetComponent<ABaseObjSetup>();
			Transform center = setup == null ? null : setup.center;
			if (center != null) pos = center.position;
			return pos;
		}

		public void Set (GameObject _target) {
			GameObject fx = GameObject.Instantiate(absorb) as GameObject;
			fx.transform.position = GetPos(start);

			// OnCompleteAbsorb reads this layout: source, receiver, projectile, then the heal
			// effect or null.
			moveProp.Set(fx, GetPos(_target), new object[] { start, _target, fx, skipHeal ? null : heal });
		}

		public void Clear () {
			heal.Clear();
		}
	}

	[System.Serializable]
	public class Aura : ISetable, IReleasable {
		public BaseFX bottom;
		public BaseFX effect;

		/// <summary>
		/// Only the bottom effect follows the aura holder. New puts the other effect on an affected
		/// object.
		/// </summary>
		public void Set (GameObject _target) {
			bottom.Set(_target);
		}

		public void Release (GameObject _target) {
			bottom.Release(_target);
		}

		public void New (GameObject _dest) {
			effect.Set(_dest); 
		}

		public void Clear () {
			bottom.Clear();
			effect.Clear();
		}
	}

	[System.Serializable]
	public class TargetEffect { // target에 설정되고 자신은 파괴되지 않는 이펙트
		public GameObject[] fxs;
		public bool attach = false;

		public void Set (GameObject _owner, GameObject _target) {
			foreach (GameObject prefab in fxs) Set(_owner, _target, prefab);
		}

		/// <summary>
		/// The effect is placed at ObjectSetup's center when present. Instances are not tracked, so
		/// nothing here releases them.
		/// </summary>
		private void Set (GameObject _owner, GameObject _target, GameObject _prefab) {
			Vector3 pos = _target.transform.position;
			ObjectSetup objSetup = _target.GetComponent<ObjectSetup>();
			if (objSetup != null) {
				pos = objSetup.center.position;
			}
			GameObject inst = GameObject.Instantiate(_prefab, pos, new Quaternion()) as GameObject;
			if (attach) inst.transform.parent = _target.transform;
			OnSet(_owner, _target, inst);
		}

		protected virtual void OnSet (GameObject _owner, GameObject _target, GameObject _inst) {}
	}

	[System.Serializable]
	public class HitEffect : TargetEffect { // target에 설정되고 한 호흡뒤에 파괴되는 이펙트
		/// <summary>
		/// Moves the instance to the collider offset between owner and target and turns it to face
		/// the owner.
		/// </summary>
		protected override void OnSet (GameObject _owner, GameObject _target, GameObject _inst) {
			Vector3 offset = Fensanix.Action.ActionEffectManager.GetColliderOffset(_owner, _target);
			_inst.transform.position = _target.transform.position + offset;
			_inst.transform.forward = (_owner.transform.position - _target.transform.position).normalized;
		}
	}

	public interface ISetable {
		void Set (GameObject _target);
	}
	public interface IReleasable : ISetable {
		void Release (GameObject _target);
	}

	/// <summary>
	/// Empties the tracking tables of the listed effects after a level load.
	/// </summary>
	void OnLevelWasLoaded (int level) {
		invincible.Clear();
		bloodSucking.Clear();
		auraAlly.Clear();
		auraEnemy.Clear();
		solid.Clear();
		paralysis.Clear();
		stun.Clear();
		goodIncapacitation.Clear();
		badIncapacitation.Clear();
		provocationAlly.Clear();
		provocationEnemy.Clear();
	}

	void Awake () {
		instAbilityFX = this;
	}

	/// <summary>
	/// Destroys the projectile. The heal is applied to the receiver only when Init did not ask to
	/// skip it.
	/// </summary>
	void OnCompleteAbsorb (object _param) {
		object[] param = (object[])_param;
		GameObject fx = param[2] as GameObject;
		fx.SetActive(false);
		GameObject.Destroy(fx);

		BaseFX heal = param[3] as BaseFX;
		if (heal != null) heal.Set(param[1] as GameObject);
	}
}
}
