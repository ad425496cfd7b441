/*
 * Drives one world tab on the world map. The Init variants set the tab's name and a WorldMapType,
 * then a switch shows the tab toggle for Select, hides it for NonSelect, or hides it and shows the
 * lock or open-lock overlay. ToWorld acts on the stored type: a selectable world opens its stage
 * view, while a non-selected or locked one shows a warning message. SetNew reads the star reward
 * entry of the world's first chapter to decide whether the New badge shows.
 */
using UnityEngine;
using Fensanix;
using Torvaria;

namespace Torvaria
{
	public class WorldMapSlot : MonoBehaviour {

		public enum WorldMapType
		{
			Select,
			NonSelect,
			Lock,
			OpenLock,
		}
		
		public UILabel mName;
		public UILabel mSelectName;
		public GameObject mLockObject;
		public UITabSlot mWorldMap;
		public GameObject mSelectObject;
		public GameObject mNew;
		
		public GameObject mOpenLock;
		public UILabel mOpenName;
		public UILabel mOpenLabel;
		
		public int mWorldNum = 0;
		
		/// <summary>
		/// First stage id of the world, set only by InitWorld and read by SetNew; outside hell mode
		/// world 2 gives 11.
		/// </summary>
		private int mChpaterId = 0;
		private WorldMapType mWorldMapType;
		private UITabSlot.Click mClickEvent;

		public void InitWorld(int _WorldNum, WorldMapType _WorldMapType, UITabSlot.Click _ClickEvent)
		{
			mWorldNum = _WorldNum;
			mWorldMapType = _WorldMapType;
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
			{
				mChpaterId = Define.Value.HellStageCount * (_WorldNum - 1) + 1 + Stage.HellModeIndex;
			}
			else
			{
				mChpaterId = 10 * (_WorldNum - 1) + 1;
			}

			// The key uses two digits, so world 3 reads "$$WorldMap03".
			string tName = StringTable.Get("$$WorldMap" + mWorldNum.ToString("00"));
			mLockObject.SetActive(false);
			if (mOpenLock != null)
			{
				mOpenLock.SetActive(false);
			}
			mName.text = tName;
			mSelectName.text = tName;
			mClickEvent = _ClickEvent;
			
			if (mOpenName != null)
			{
				mOpenName.text = tName;
			}
			
			if (mOpenLabel != null)
			{
				mOpenLabel.text = StringTable.Get("$$ComingSoon2");
			}
			switch (_WorldMapType)
			{
			case WorldMapType.Select:
				Select();
				break;
			case WorldMapType.NonSelect:
				NonSelect();
				break;
			case WorldMapType.Lock:
				Lock();
				break;
			case WorldMapType.OpenLock:
				OpenLock();
				break;
			}
		}
		
		public void Init(int _Index, int _Lv, WorldMapType _WorldMapType, UITabSlot.Click _ClickEvent)
		{
			mWorldMapType = _WorldMapType;
			// Level 5 gives the label "Lv.05"; this variant leaves mWorldNum and mClickEvent
			// unchanged.
			string tName = "Lv." + _Lv.ToString("00");
			mWorldMap.Init(_Index, tName, _ClickEvent);
			mName.text = tName;
			mLockObject.SetActive(false);
			if (mOpenLock != null)
			{
				mOpenLock.SetActive(false);
			}
			if (mOpenName != null)
			{
				mOpenName.text = StringTable.Get("$$ComingSoon2");
			}
			switch (_WorldMapType)
			{
			case WorldMapType.Select:
				Select();
				break;
			case WorldMapType.NonSelect:
				NonSelect();
				break;
			case WorldMapType.Lock:
				Lock();
				break;
			case WorldMapType.OpenLock:
				OpenLock();
				break;
			}
		}
		
		public void Init(int _WorldNum, WorldMapType _WorldMapType, UITabSlot.Click _ClickEvent)
		{
			mWorldNum = _WorldNum;
			mWorldMapType = _WorldMapType;
			string tName = StringTable.Get("$$WorldMap" + mWorldNum.ToString("00"));
			mLockObject.SetActive(false);
			mWorldMap.Init(_WorldNum, tName, _ClickEvent);
			mName.text = tName;

			// This variant has no OpenLock case, so that type changes no visibility here.
			switch (_WorldMapType)
			{
			case WorldMapType.Select:
				Select();
				break;
			case WorldMapType.NonSelect:
				NonSelect();
				break;
			case WorldMapType.Lock:
				Lock();
				break;
			}
		}

		public void InitGuild(int _WorldNum, WorldMapType _WorldMapType, UITabSlot.Click _ClickEvent)
		{
			mWorldNum = _WorldNum;
			mWorldMapType = _WorldMapType;

			string tName = StringTable.Get("$$GuildLand") + " " + _WorldNum.ToString();
			mLockObject.SetActive(false);

			if (mOpenLock != null)
			{
				mOpenLock.SetActive(false);
			}
			
			mName.text = tName;
			mSelectName.text = tName;
			mClickEvent = _ClickEvent;
			// Guild tabs never show the New badge.
			mNew.SetActive(false);
			if (mOpenName != null)
			{
				mOpenName.text = tName;
			}
			
			if (mOpenLabel != null)
			{
				mOpenLabel.text = StringTable.Get("$$ComingSoon2");
			}

			switch (_WorldMapType)
			{
			case WorldMapType.Select:
				Select();
				break;
			case WorldMapType.NonSelect:
				NonSelect();
				break;
			case WorldMapType.Lock:
				Lock();
				break;
			case WorldMapType.OpenLock:
				OpenLock();
				break;
			}
		}
		public void NonSelect()
		{
			mWorldMap.gameObject.SetActive(false);
		}
		
		public void Select()
		{
			mWorldMap.gameObject.SetActive(true);
		}

		public void Lock()
		{
			// Lock and OpenLock also overwrite the stored type, so later ToWorld calls act on the
			// locked state.
			mWorldMapType = WorldMapType.Lock;
			mWorldMap.gameObject.SetActive(false);
			mLockObject.SetActive(true);
		}
		public void OpenLock()
		{
			mWorldMapType = WorldMapType.OpenLock;
			mWorldMap.gameObject.SetActive(false);
			if (mOpenLock != null)
			{
				mOpenLock.SetActive(true);
			}
		}
		
		public void SetNew()
		{
			// A chapter whose entry has mOpen 0 never shows the badge; an open one shows it when
			// the world has a reward to take.
			if (LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.GetStageStarReward(mChpaterId).mOpen == 0)
			{
				mNew.SetActive(false);
			}
			else
			{
				mNew.SetActive(StagePerfactRewardUI.IsReward(mWorldNum));
			}
		}
		
		public void SetToggle(bool _Value)
		{
			mWorldMap.SetToggle(_Value);
		}
		
		public void SetToggleObj(bool _Value)
		{
			mWorldMap.SetToggleObj(_Value);
		}

		public void OnClickWorld()
		{
			// The click callback is set only by InitWorld and InitGuild, and receives this tab's
			// world number.
			mClickEvent(mWorldNum);
		}

		public void SetSelectObject(bool _IsActive)
		{
			mSelectObject.SetActive(_IsActive);
		}

		public void ToWorld()
		{
			// OpenLock has no case, so a tab in that state does nothing here.
			switch (mWorldMapType)
			{
			case WorldMapType.Select:
				LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.StageView(mWorldNum);
				break;
			case WorldMapType.NonSelect:
				References.Inst.sysMsgUI.Show(StringTable.Get("$$WorldMapWarning"));
				break;
			case WorldMapType.Lock:
				References.Inst.sysMsgUI.Show(StringTable.Get("$$UpdateWarning"));
				break;
			}
		}
	}
}
