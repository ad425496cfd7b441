/*
 * Show stores a scenario table row, its group id and the character, then SetScript fills the name,
 * text and portrait and sets the time for the next advance. Update calls Next once real time
 * passes that point. Next follows next_group_id to the next row for the same character, or closes
 * on 0 or below, or on EndGroupID. Real time is used, so the timing does not depend on the time
 * scale. Close clears the state, hides the root, and fires the end callback at most once.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	//전투 중 옆에서 뜨는 통신 대사 (미션 시나리오: port_loc 2, 3).. 게임을 멈추지 않고
	//대사 그룹을 next_group_id 를 따라 auto_time 초마다 넘기다가 99999 에서 닫고 eventOnEnd 를 부른다.
	public class CallMessageUI : MonoBehaviour
	{
		public delegate void OnEnd();

		public const int EndGroupID = 99999;
		public const float DefaultAutoTime = 3f;

		public GameObject	root;
		public UILabel		charName;
		public UILabel		desc;
		public UITexture	portrait;

		private AData		curTD;
		private int			curId;
		private int			curChar;
		private GameObject	target;
		private Fensanix.Action.ActionAgentContainer[] targets;
		private OnEnd		eventOnEnd;
		private float		nextTime;

		public bool IsShow { get { return curTD != null; } }

		//대사 이름/내용 색 (테이블의 name_r/g/b, desc_r/g/b)
		public static void SetColor(AData _td, UILabel _label)
		{
			if (_td == null || _label == null)
			{
				return;
			}

			// Table channels run from 0 to 255 and are scaled to 0 to 1. For example, 255, 128, 0
			// gives (1, 0.502, 0), and alpha defaults to 1.
			_label.color = new Color(_td.GetValueInt(ScenarioSceneDataKey.desc_r) / 255f,
			                         _td.GetValueInt(ScenarioSceneDataKey.desc_g) / 255f,
			                         _td.GetValueInt(ScenarioSceneDataKey.desc_b) / 255f);
		}

		public static void SetNameColor(AData _td, UILabel _label)
		{
			if (_td == null || _label == null)
			{
				return;
			}

			_label.color = new Color(_td.GetValueInt(ScenarioSceneDataKey.name_r) / 255f,
			                         _td.GetValueInt(ScenarioSceneDataKey.name_g) / 255f,
			                         _td.GetValueInt(ScenarioSceneDataKey.name_b) / 255f);
		}

		//_t 와 모든 자식의 레이어를 바꾼다 (UI 카메라에 이펙트를 보이게 할 때)
		public static void ChangeLayersRecursively(Transform _t, string _layerName)
		{
			if (_t == null)
			{
				return;
			}

			// NameToLayer returns -1 for an unknown name, and then nothing is changed.
			int layer = LayerMask.NameToLayer(_layerName);
			if (layer < 0)
			{
				return;
			}

			_t.gameObject.layer = layer;
			foreach (Transform child in _t)
			{
				ChangeLayersRecursively(child, _layerName);
			}
		}

		public void SetEventOnEnd(OnEnd _event)
		{
			eventOnEnd = _event;
		}

		public void Show(AData _td, int _startID, int _charId)
		{
			Show(_td, _startID, _charId, null, null);
		}

		public void Show(AData _td, int _startID, int _charId, GameObject _Target, Fensanix.Action.ActionAgentContainer[] _Targets)
		{
			if (_td == null)
			{
				return;
			}

			curTD = _td;
			curId = _startID;
			curChar = _charId;
			target = _Target;
			targets = _Targets;

			if (root != null)
			{
				root.SetActive(true);
			}
			// The object is switched on so that Update runs and the auto advance works.
			gameObject.SetActive(true);

			SetScript();
		}

		void SetScript()
		{
			if (charName != null)
			{
				charName.text = StringTable.GetScenarioText(curId, curChar, ScenarioSceneDataKey.desc_name, curTD);
				SetNameColor(curTD, charName);
			}
			if (desc != null)
			{
				// The table's line separator is replaced with a real newline for the label.
				desc.text = StringTable.GetScenarioText(curId, curChar, ScenarioSceneDataKey.desc, curTD).Replace(Define.String.LineSep, "\n");
				SetColor(curTD, desc);
			}
			if (portrait != null)
			{
				string file = curTD.GetValue(ScenarioSceneDataKey.port_file);
				// An empty file name clears the portrait. A resource that is not a Texture2D also
				// leaves it null.
				portrait.mainTexture = string.IsNullOrEmpty(file) ? null : Resources.Load(file) as Texture2D;
			}

			float autoTime = curTD.GetValueSingle(ScenarioSceneDataKey.auto_time);
			// An auto_time of zero or less falls back to DefaultAutoTime, which is 3 seconds.
			nextTime = Time.realtimeSinceStartup + (autoTime > 0f ? autoTime : DefaultAutoTime);
		}

		void Update()
		{
			if (curTD != null && Time.realtimeSinceStartup >= nextTime)
			{
				Next();
			}
		}

		//다음 대사 (누르거나 시간이 지나면)
		public void Next()
		{
			if (curTD == null)
			{
				return;
			}

			int nextGroupId = curTD.GetValueInt(ScenarioSceneDataKey.next_group_id);
			// Both a missing next group (0 or below) and the end marker close the dialog.
			if (nextGroupId <= 0 || nextGroupId == EndGroupID)
			{
				Close();
				return;
			}

			curId = nextGroupId;
			// The next row is looked up by the new group id and the same character.
			curTD = GameDataRepository.Inst.GetScenarioSceneTableData(curId, curChar);
			SetScript();
		}

		public void OnClick()
		{
			Next();
		}

		//끝 이벤트 없이 바로 닫는다 (게임 오버, 포기)
		public void Disable()
		{
			// The callback is cleared first, so Close finishes without calling it.
			eventOnEnd = null;
			Close();
		}

		void Close()
		{
			// With curTD null, IsShow turns false and Update stops advancing.
			curTD = null;
			curId = 0;
			curChar = 0;
			target = null;
			targets = null;

			if (root != null)
			{
				root.SetActive(false);
			}

			// The callback is copied and cleared before it runs, so it fires once. A handler that
			// sets a new callback during the call keeps it.
			OnEnd ev = eventOnEnd;
			eventOnEnd = null;
			if (ev != null)
			{
				ev();
			}
		}
	}
}
