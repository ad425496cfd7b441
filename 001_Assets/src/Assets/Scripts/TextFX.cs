/*
 * Spawns floating text labels over battle targets for HP changes, abnormal states, stat changes
 * and other events, and keeps the ally HP fill bars in step with HP. Every request goes through
 * GenUI, which rate-limits labels per target using two timestamp tables (one for HP, one for info)
 * and defers extra requests with coroutines. _GenUI then instantiates the Info prefab, sets its
 * text and start position, and records it in map. Update moves each recorded label every frame,
 * converting world positions to a 1280×720 UI space, and destroys the label when its life runs
 * out. Awake subscribes to the global HP-change event and registers the static instance, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class TextFX : MonoBehaviour {
		public Transform parent;

		public AmountInfo playerAmount = null, enemyAmount = null, focusEnemyAmount = null;
		public FireInfo fire = null;
		public SlowInfo slow = null;
		public ColdInfo cold = null;
		public ShockInfo shock = null;
		public StunInfo stun = null;
		public EvasionInfo evasion = null;
		public PierceInfo pierce = null;
		public DodgeInfo dodge = null;
		public ResistInfo resist = null;
		public Info plus = null, minus = null;
		public Info ultimateSkill = null;
		public Info targetUS = null; 
		public Info goodIncapacitation = null, badIncapacitation = null;
		public AbsorbInfo absorb = null, focusAbsorb = null;
		public ReflectionInfo reflection = null, focusReflection = null;

		/// <summary>
		/// When true, an HP change that truncates to 0 shows the optional display amount instead.
		/// OnLevelWasLoaded resets it to false.
		/// </summary>
		public static bool ShowRealAmount = false;
		/// <summary>
		/// When non-null, this list replaces the launcher's party as the list that maps an agent to
		/// its allyHPs slot index.
		/// </summary>
		public static ArrayList CustomTargetHPGroup;

		[System.Serializable]
		public class Info
		{
			public GameObject prefab = null;
			public Transform customPos = null;
			public Vector3 offset;
			public float duration;
			public float speed;
			public bool randomDir;

			/// <summary>
			/// Holds the object created by the latest Instantiate call. SetText overrides write
			/// into its root UILabel, so it is null until the first spawn.
			/// </summary>
			protected GameObject instance = null;

			public virtual void SetText() {}
			public GameObject Instance { get { return instance;}}

			/// <summary>
			/// Parents the new object under customPos when that is set, otherwise under _parent. It
			/// then applies the subclass default text, which _GenUI may overwrite with a non-empty
			/// string.
			/// </summary>
			public GameObject Instantiate(Transform _parent) {
				instance = Util.InstantiatePrefab(prefab, customPos != null ? customPos : _parent);

				SetText();
				return instance;
			}
		}

		[System.Serializable]
		public class FireInfo : Info
		{
			/// <summary>
			/// Each subclass below only writes its default string-table text, so the prefab needs a
			/// UILabel on its root object.
			/// </summary>
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbnormalState(SkillTable.AbnormalStateType.Fire);
			}
		}

		[System.Serializable]
		public class SlowInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbnormalState(SkillTable.AbnormalStateType.Slow);
			}
		}

		[System.Serializable]
		public class ColdInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbnormalState(SkillTable.AbnormalStateType.Cold);
			}
		}

		[System.Serializable]
		public class ShockInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbnormalState(SkillTable.AbnormalStateType.ElectricShock);
			}
		}

		[System.Serializable]
		public class StunInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbnormalState(SkillTable.AbnormalStateType.Stun);
			}
		}

		[System.Serializable]
		public class EvasionInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.Get("Evade");
			}
		}

		[System.Serializable]
		public class PierceInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.Get("Pierce");
			}
		}

		[System.Serializable]
		public class DodgeInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.Get("Dodge");
			}
		}

		[System.Serializable]
		public class ResistInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.Get("Resist");
			}
		}

		[System.Serializable]
		public class AbsorbInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbilityName(AbilityIndex.Absorb);
			}
		}

		[System.Serializable]
		public class ReflectionInfo : Info
		{
			public override void SetText() {
				instance.GetComponent<UILabel>().text = StringTable.GetAbilityName(AbilityIndex.Reflection);
			}
		}

		/// <summary>
		/// Returns the focus variant when the target is the currently selected agent. GetReflection
		/// below works the same way.
		/// </summary>
		public AbsorbInfo GetAbsorb(AActionAgent _target) {
			if (NewBattleInputSystem.Selected == _target) {
				return focusAbsorb;
			}
			return absorb;
		}

		public ReflectionInfo GetReflection(AActionAgent _target) {
			if (NewBattleInputSystem.Selected == _target) {
				return focusReflection;
			}
			return reflection;
		}

		[System.Serializable]
		public class AmountInfo
		{
			public Info damage = null, activeSkillDamage = null, ultimateSkillDamage = null, cri = null, heal = null;
		}
		/// <summary>
		/// Maps each live label object to its motion state. _GenUI adds entries and OnMoveEnd
		/// removes them.
		/// </summary>
		private Dictionary<GameObject, UIInfo> map = new Dictionary<GameObject, UIInfo>();
		/// <summary>
		/// GenUI also uses this value to decide which timer table a request uses, so a request
		/// whose interval equals it is throttled with the HP labels.
		/// </summary>
		public float hpUIInterval;
		public float infoUIInterval;
		/// <summary>
		/// Maps each target Transform to the time, as a float, of its latest shown or scheduled
		/// label.
		/// </summary>
		private Hashtable targetHPTimer = new Hashtable();
		private Hashtable targetInfoTimer = new Hashtable();

		void Awake () {
			Stat.globalEventOnChangeHP += OnChangeHP;
			if (parent == null) {
				parent = transform;
			}

			// Each Awake overwrites the static instance, so the most recently awakened TextFX is
			// the one that ForceUpdateHP and Inst use.
			instTextFX = this;
		}

		void OnDestroy () {
			Stat.globalEventOnChangeHP -= OnChangeHP;
		}


		/// <summary>
		/// Only the five listed types get an Info; any other type leaves info null before the
		/// condition check.
		/// </summary>
		public void SetAbnormalState(Transform _target, SkillTable.AbnormalStateType _type) {
			Info info = null;
			switch(_type)
			{
			case SkillTable.AbnormalStateType.Cold: info = cold; break;
			case SkillTable.AbnormalStateType.ElectricShock: info = shock; break;
			case SkillTable.AbnormalStateType.Fire: info = fire;  break;
			case SkillTable.AbnormalStateType.Slow: info = slow;  break;
			case SkillTable.AbnormalStateType.Stun: info = stun;  break;
			}

			Util.CheckCondition(info != null);
			GenUI(info, _target, string.Empty, infoUIInterval);
		}

		public void Set(Info _info, Transform _target) {
			GenUI(_info, _target, string.Empty, infoUIInterval);
		}

		/// <summary>
		/// Percentage elements are scaled by 100, so 0.25 gives "25.0%". Other elements keep one
		/// decimal place, so 3 gives "3.0".
		/// </summary>
		public static string ConvertAmount(Stat.Parameter.ElementIndex _index, float _amount) {
			if (Stat.IsPercentage(_index)) {
				return (_amount*100f).ToString("F1") + "%";
			}
			return _amount.ToString("F1");
		}

		/// <summary>
		/// Same formatting as the overload above, but Affect2 and Passive2 types also count as
		/// percentages even when the element does not.
		/// </summary>
		public static string ConvertAmount(Stat.Parameter.ElementIndex _index, float _amount, Stat.Parameter.TypeIndex _typeIndex) {
			bool bPercent = false;
			if (Stat.IsPercentage(_index)) {
				bPercent = true;
			}
			if (_typeIndex == Stat.Parameter.TypeIndex.Affect2 ||
				_typeIndex == Stat.Parameter.TypeIndex.Passive2) {
				bPercent = true;
			}

			if (bPercent) {
				return (_amount*100f).ToString("F1") + "%";
			}
			return _amount.ToString("F1");
		}

		private string GetStatParamName(Stat.Parameter.ElementIndex _index) {
			string ui;
			// Looks up the key "Ingame_" followed by the enum member name.
			ui = StringTable.Get("Ingame_" + _index.ToString());
			return ui;
		}

		/// <summary>
		/// Reads _values[0] as the signed amount, [1] as an ElementIndex and [2] as a TypeIndex,
		/// the last two cast from float. A positive amount uses plus, while zero or negative uses
		/// minus.
		/// </summary>
		public void SetAbilityChanging(Transform _target, float[] _values) {
			Stat.Parameter.ElementIndex index = (Stat.Parameter.ElementIndex)_values[1];
			float raw = _values[0];
			string value = ConvertAmount(index, raw, (Stat.Parameter.TypeIndex)_values[2]);
			Info info = minus;

			if (raw > 0) {
				info = plus;
				value = "+" + value;
			}

			GenUI(info, _target, (raw > 0 ? "+" : "-") + GetStatParamName(index), infoUIInterval);
		}

		public void SetIncapacitation(Transform _target, AbilityIndex _index, bool _good) {
			Info info = _good ? badIncapacitation : goodIncapacitation;
			// The label text is the ability name, a space, then the Incapacitation ability name.
			GenUI(info, _target, StringTable.GetAbilityName(_index) + " " + StringTable.GetAbilityName(AbilityIndex.Incapacitation), infoUIInterval);
		}

		/// <summary>
		/// Skips the GenUI throttle and returns the label so the caller can keep it. The result is
		/// null when targetUS has no prefab.
		/// </summary>
		public UILabel SetUltimateSkillTarget(Transform _target) {
			return _GenUI(targetUS, _target, StringTable.Get("SetUltimateSkillTarget"));
		}
		
		void HideGameObject(object[] _params) {
			foreach(GameObject i in _params) {
				i.SetActive(false);
			}
		}

		public void SetUltimateSkill(Transform _target, string _skillName) {
			References.PlaySpecialSkillFXS();
		}

		/// <summary>
		/// Ally targets get playerAmount. With no effect data the result is enemyAmount. Otherwise
		/// it is focusEnemyAmount when the effect's source agent is the selected one.
		/// </summary>
		private AmountInfo GetAmountInfo(EffectData _ed, ActionAgent _target) {
			if (_target.IsAlly()) {
				return playerAmount;
			}
			if (_ed == null) {
				return enemyAmount;
			}
			return NewBattleInputSystem.Selected == _ed.actionAgent ? focusEnemyAmount : enemyAmount;
		}

		/// <summary>
		/// _params holds [0] the EffectData or null, [1] the target ActionAgent, [2] the raw HP
		/// change, and an optional [3] display amount. A positive amount picks a heal style, a last
		/// hit that was critical picks cri, and anything else picks a damage style chosen by skill
		/// kind.
		/// </summary>
		void OnChangeHP(params object[] _params) {
			EffectData ed = _params[0] as EffectData;
			ActionAgent target = _params[1] as ActionAgent;
			float raw = (float)_params[2];

			float amount = raw;
			if (_params.Length > 3) {
				amount = (float)_params[3];
			}

			AmountInfo ai = GetAmountInfo(ed, target);
			Info info = null;
			if (amount > 0) {
				if (target.IsAlly()) {
					if (ed != null) {
						if (NewBattleInputSystem.Selected == ed.actionAgent) {
							info = focusEnemyAmount.heal;
						}
						else {
							info = enemyAmount.heal;
						}
					}
					else {
						info = enemyAmount.heal;
					}
				}
				else {
					info = playerAmount.heal;
				}
			}
			else if ((target._Stat as Stat).LastCriDmg) {
				info = ai.cri; 
				if (ed.actionAgent.IsAlly()) {
					// Shows the source's total value at index 8 as a whole percentage, so 0.35
					// gives "+35%".
					string weakInfo = StringTable.Get("Ingame_MSG_Critical_02") + " +" + ((int)(ed.actionAgent._Stat.GetTotalValue(8) * 100f)).ToString() + "%";
					References2D.Inst.refInGameUI.hitInfoView.Show(BattleUI_HitInfo.Style.A, StringTable.Get("Ingame_MSG_Critical_01"), weakInfo);
				}
			}
			else {
				info = ai.damage;
				if (_params[0] != null && ed.actionAgent != null) {
					// The ultimate skill is checked before active skills, so a skill that is both
					// gets the ultimate style.
					if (ed.skillData == CharacterTable.GetUltimateSkill(ed.actionAgent.TableData)) {
						info = ai.ultimateSkillDamage;
					}
					else if (CharacterTable.IsActiveSkill(ed.actionAgent.TableData, ed.skillData)) {
						info = ai.activeSkillDamage;
					}
				}
			}

			// The shown number is the truncated magnitude, so -12.7 becomes 12. If that is 0 and
			// ShowRealAmount is set, the display amount is truncated instead (5.9 gives 5), and
			// the Abs below covers a negative display amount.
			raw = Mathf.Abs(raw);
			raw = (int)raw;
			if (raw == 0 && ShowRealAmount) {
				raw = (int)amount;
			}
			GenUI(info, target.transform, Mathf.Abs(raw).ToString(), hpUIInterval);
			// The HP bar is refreshed after every HP event, including heals.
			CheckUpdateHP(target);
		}

		void InitAllyHP ()
		{
			foreach(UISprite i in References2D.Inst.refInGameUI.allyHPs) {
				i.fillAmount = 1f;
			}
		}

		/// <summary>
		/// Walks the party list to find the agent's index and sets allyHPs at that index to
		/// HP/HPMax, clamped at 0 (30/120 gives 0.25). Agents not in the list leave every bar
		/// unchanged. allyHPs must have at least as many entries as the list.
		/// </summary>
		void CheckUpdateHP(ActionAgent _a) {
			ArrayList party = null;
			
			if (CustomTargetHPGroup != null) {
				party = CustomTargetHPGroup;
			}
			else {
				party = BaseAppLauncher.LastInst.GetParty();
			}

			int i = 0;
			foreach(ActionAgent j in party) {
				if (_a == j) {
					References2D.Inst.refInGameUI.allyHPs[i].fillAmount = Mathf.Max(0f, _a._Stat.HP / _a._Stat.HPMax);
					break;
				}
				++i;
			}
		}
		
		/// <summary>
		/// Goes through the static instance, so a TextFX must have run Awake first.
		/// </summary>
		public static void ForceUpdateHP(ActionAgent _a) {
			instTextFX.CheckUpdateHP(_a);
		}
		
		/// <summary>
		/// pos is the world position captured at spawn, dir is the unit drift direction, and life
		/// counts down from info.duration.
		/// </summary>
		private class UIInfo
		{
			public readonly UILabel label;
			public readonly Info info;
			public readonly Vector3 pos;
			public readonly Vector3 dir;
			public float life;

			public UIInfo(UILabel _label, Info _info, Vector3 _pos, Vector3 _dir) {
				label = _label;
				info = _info;
				pos = _pos;
				life = _info.duration;
				dir = _dir;
			}
		}

		/// <summary>
		/// Expired keys are collected first and destroyed after the loop, because removing from map
		/// while enumerating it would throw. Drift is elapsed time × speed along dir, so speed 100,
		/// duration 1 and life 0.75 give 25 units. Labels without customPos are placed fresh from
		/// the world position each frame, so they follow camera motion. Labels with customPos get
		/// the drift added to their current position each frame, so the movement builds up.
		/// </summary>
		void Update() {
			ArrayList removeGroup = new ArrayList();
			foreach(KeyValuePair<GameObject, UIInfo> i in map) {
				if (i.Value.info.speed != 0) {
					float amount = (i.Value.info.duration - i.Value.life) * i.Value.info.speed;
					Vector3 targetPos = i.Value.dir * amount;
					if (i.Value.info.customPos != null) {
						i.Key.transform.localPosition += targetPos;
					}
					else {
						Vector3 nguiPos = GetNGUIPos(i.Value.pos);
						i.Key.transform.localPosition = nguiPos + targetPos;
					}
				}
				else if (i.Value.info.customPos == null) {
					i.Key.transform.localPosition = GetNGUIPos(i.Value.pos);
				}

				i.Value.life -= Time.deltaTime;
				
				if (i.Value.life <= 0) {
					removeGroup.Add(i.Key);
				}
			}

			foreach(GameObject i in removeGroup) {
				OnMoveEnd(i);
			}
		}

		/// <summary>
		/// Maps a world point to screen space and then to a 1280×720 space centred on zero: the
		/// screen centre gives (0,0) and the top-right corner gives (640,360). With no main camera
		/// the input is returned unchanged.
		/// </summary>
		public static Vector3 GetNGUIPos(Vector3 _pos) {
			if (Camera.main == null) {
				return _pos;
			}

			Vector3 screen = Camera.main.WorldToScreenPoint(_pos);
			Vector3 nguiPos = new Vector3(screen.x/Screen.width-.5f, screen.y/Screen.height-.5f, 0);
			nguiPos.x*=1280;
			nguiPos.y*=720;
			return nguiPos;
		}

		/// <summary>
		/// Lifts the anchor by the collider height only when that height is at or below the
		/// threshold. It then applies the offset in screen space and converts back to world space,
		/// so the offset is measured in screen units at the target's depth. For customPos labels
		/// the offset is added to the local position and a zero vector is returned.
		/// </summary>
		Vector3 InitPos(GameObject _ui, Transform _target, Info _info) {
			Vector3 newPos = new Vector3();
			if (_info.customPos == null) {
				float adjustY = 0;

				if (_target.collider != null && _target.collider.bounds.size.y <= Define.Value.CameraDistIgnoreColliderHeight) {
					adjustY = _target.collider.bounds.size.y;
				}

				newPos = _target.position + new Vector3(0, adjustY ,0);
				Vector3 screen = Camera.main.WorldToScreenPoint(newPos);
				Vector3 movementDir = Camera.main.ScreenToWorldPoint(screen + _info.offset) - newPos;
				newPos += movementDir;

				_ui.transform.localPosition = GetNGUIPos(newPos);
			}
			else {
				_ui.transform.localPosition += _info.offset;
			}

			return newPos;
		}
		
		/// <summary>
		/// Waits the given delay, then spawns only if the target still exists. Unity's null check
		/// is also true for a destroyed target.
		/// </summary>
		IEnumerator CoroutineGenUI(Info _info, Transform _target, string _text, float _delay) {
			yield return new WaitForSeconds(_delay);
			if (_target != null) {
				_GenUI(_info, _target, _text);
			}
		}
		
		/// <summary>
		/// On a scene load, pending deferred labels and both timer tables are dropped, so stale
		/// targets are not referenced, and the ally bars return to full.
		/// </summary>
		void OnLevelWasLoaded(int _level) {
			StopAllCoroutines();
			targetHPTimer.Clear();
			targetInfoTimer.Clear();
			InitAllyHP();
			ShowRealAmount = false;
		}
		
		/// <summary>
		/// Example with interval 0.3: a first call at t=1 records 1 and spawns. A call at t=1.1
		/// moves the record to 1.3 and defers by 0.2. A call at 1.15 moves it to 1.6 and defers by
		/// 0.45, so queued labels come out one interval apart. A call at t=2 (0.4 past 1.6) spawns
		/// at once and records 2. A null target skips the tables.
		/// </summary>
		void GenUI(Info _info, Transform _target, string _text, float _interval) {
			Hashtable table = targetInfoTimer;
			if (_interval == hpUIInterval) {
				table = targetHPTimer;
			}

			if (_target == null) {
				_GenUI(_info, _target, _text);
			}
			else if (!table.Contains(_target)) {
				table.Add(_target, Time.time);
				_GenUI(_info, _target, _text);
			}
			else {
				float latestCall = (float)table[_target];
				if (Time.time-latestCall < _interval) {
					latestCall += _interval;
					table[_target] = latestCall;
					StartCoroutine(CoroutineGenUI(_info, _target, _text, latestCall - Time.time));
				}
				else {
					table[_target] = Time.time;
					_GenUI(_info, _target, _text);
				}
			}
		}
		
		/// <summary>
		/// Creates nothing and returns null when the prefab is missing. A CustomTarget component
		/// moves positioning to its own target. With randomDir, Range(0,3) picks up, up-right or
		/// up-left with equal chance.
		/// </summary>
		UILabel _GenUI(Info _info, Transform _target, string _text) {
			if (_info.prefab == null) {
				return null;
			}

			GameObject ui = _info.Instantiate(parent);
			UILabel text = ui.GetComponentInChildren<UILabel>();
			if (_text != string.Empty) {
				text.text = _text;
			}

			Transform target = _target;
			
			CustomTarget ct = _target.GetComponent<CustomTarget>();
			if (ct != null) {
				target = ct.target.transform;
			}

			Vector3 pos = InitPos(ui, target, _info);
			Vector3 dir = new Vector3(0, 1, 0);
			if (_info.randomDir) {
				int dirIndex = UnityEngine.Random.Range(0, 3);
				if (dirIndex == 1) {
					dir = new Vector3(1, 1, 0).normalized;
				}
				else if (dirIndex == 2) {
					dir = new Vector3(-1, 1, 0).normalized;
				}
			}

			// Every Instantiate creates a new object, so the key is new and Add does not hit a
			// duplicate.
			map.Add(ui, new UIInfo(text, _info, pos, dir));
			
			return text;
		}

		/// <summary>
		/// The entry is removed from map before destruction so Update no longer touches it.
		/// SetActive(false) hides the label at once, because Destroy takes effect later in the
		/// frame.
		/// </summary>
		void OnMoveEnd(GameObject _ui) {
			map.Remove(_ui);
			_ui.SetActive(false);

			Object.Destroy(_ui);
		}
		
		private static TextFX instTextFX = null;
		/// <summary>
		/// Returns the instance set in Awake, and null before any TextFX has awakened.
		/// </summary>
		public static TextFX Inst {
			get {
				return instTextFX;
			}
		}
	}
}
