/*
 * Drives the lobby screen for a bonus or daily event content. OnShow takes a content id, builds
 * the tier slots from that content's table row, selects the highest tier the team level unlocks,
 * and fills the stage info, enemy icons and drop-item icons for it. Clicking a tier runs
 * OnClickSetInfo, which switches the stage and redraws the panel. Entering goes OnClickSetParty,
 * then PartySettingInfoUI.NonPartyPlay, then RequestBegin, then OnResponseBegin, which loads the
 * stage scene. Resetting goes StageRefresh, then RequsetStageRefresh, then OnResponseResetCount,
 * which rebuilds the screen. The selected stage and slot are copied into GamerData, because the
 * begin request reads them from there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using Torvaria.ServerDataScheme;
using Torvaria.Msg;
using Torvaria.Net.Request.Daily;
using Torvaria.Net;

namespace Torvaria
{
	public class BonusEventLevelUI : BaseSceneUI
	{
		public PartySettingInfoUI mPartySettingInfoUI;

		public WorldMapSlot[] mWorldMapSlot;

		public GameObject mExplan;
		public UILabel mStageName;
		public UILabel mStageDesc;

		public GameObject[] mBacks;
		public UITexture mAreaBackImg;

		public GameObject mItem;
		public UIGrid mItemGrid;
		/// <summary>
		/// Pool of drop-item icons reused between selections. Spare entries are hidden rather than
		/// destroyed; Clear destroys them.
		/// </summary>
		List<GameObject> mItemIcons = new List<GameObject>();

		public ServantSlotUI mBoss;
		public GameObject mEnemy;
		public UIGrid mEnemyGrid;
		List<GameObject> mEnemyIcons = new List<GameObject>();
		
		public UISprite mClass;
		public UILabel mClassName;
		public UILabel mClassDesc;
		public UILabel mID;
		public UILabel mLV;
		public UILabel mPower;
		public UILabel mUserTitle;
		public UILabel mRemainTime;
		public UILabel mGetItemLabel;
		public UILabel mEmemyLabel;
		public UILabel mPlayBtn;
		public UILabel mRefreshBtn;
		public UILabel mOpenTime;
		public UILabel mRefreshCount;
		public GameObject mPlayBtnObj;
		public GameObject mRefreshBtnObj;

		int mTabWorldNum;
		int mPartyid;
		int mStageID;
		int mContentID;
		int mLv;
		/// <summary>
		/// Filled from the enter_limit column. OnClickSetParty refuses entry while this is zero or
		/// below.
		/// </summary>
		int mRemainCount = 0;

		/// <summary>
		/// One-based tier currently drawn, or -1 before the first OnShow. OnClickSetInfo uses it to
		/// skip redrawing the same tier.
		/// </summary>
		int mPerSelectIndex = -1;

		Vector3 mSelectScale = new Vector3(1.2f, 1.2f, 1.2f);
		Vector3 mNonSelectScale = new Vector3(1f, 1f, 1f);

		/// <summary>
		/// Set to week of year mod 3 (0 to 2) only for daily content ids; otherwise it keeps its
		/// starting value.
		/// </summary>
		int mClassType = 5;
		bool IsClassFilter = false;

		/// <summary>
		/// The reset count reported by the server. It indexes the refill cost table and is compared
		/// against the VIP reset limit.
		/// </summary>
		int mResetCount = 0;

		/// <summary>
		/// Contents table row for the current party id. It supplies open_level_N, stage_id_N,
		/// enter_limit and open_date.
		/// </summary>
		Fensanix.ANewGDR.AData Td;
		/// <summary>
		/// Stage table row for mStageID. It must be set before SetInfoPanel runs, because SetItem
		/// reads it.
		/// </summary>
		AData CurStageTable;
		/// <summary>
		/// _param must be a boxed int, or the cast throws. The top menu's back action is wired to
		/// Hide, and the party panel is registered on LobbySceneLogic until Hide clears it.
		/// </summary>
		protected override void OnShow(object _param)
		{
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
			int _Id = (int)_param;
			mPartyid = _Id;

			mPartySettingInfoUI.Init(mPartyid);
			LobbySceneLogic.Inst.mPartySettingInfoUI = mPartySettingInfoUI;

			SetBack((PartyType)mPartyid);
			SetLabel();
			NoGuildShow(_Id);
		}

		/// <summary>
		/// Party types other than these three leave the backgrounds as they were.
		/// </summary>
		void SetBack(PartyType _PartyType)
		{
			switch(_PartyType)
			{
			case PartyType.AvoidTrap:
				SetBack(0);
				break;

			case PartyType.DefenseCrystal:
				SetBack (1);
				break;

			case PartyType.SecretBox:
				SetBack (2);
				break;
			}
		}

		/// <summary>
		/// Turns on exactly one background, or none if the index is past the array.
		/// </summary>
		void SetBack(int _Index)
		{
			for(int i = 0; i < mBacks.Length; i++)
			{
				if(i == _Index)
				{
					mBacks[i].SetActive(true);
				}
				else
				{
					mBacks[i].SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the whole screen for a content id; OnShow and a successful reset both call it.
		/// Each slot i reads open_level_(i+1). A level above the player cap shows OpenLock, a level
		/// above the team level shows Lock, and any other level shows Select.
		/// </summary>
		void NoGuildShow(int _Id)
		{
			Td = GameDataRepository.Inst.GetContentsInfoTableData(_Id);
			string _Name = StringTable.GetContentText(_Id, ContentsInfoTableKey.group_name_str, Td);
			
			// Ends as one plus the last slot whose level the team meets. For example, levels 10,
			// 20 and 30 with team level 25 give 2, so stage_id_2 is selected.
			int LockNumber = 0;
			
			for (int i = 0; i < mWorldMapSlot.Length; i++)
			{
				int _Lv = Td.GetValueInt("open_level_" + (i+1));
				
				// The first tier's level decides whether the explanation panel is shown at all.
				if(i == 0) mLv = _Lv;
				
				if(References._GamerData.teamLevel >= _Lv)
				{
					LockNumber = i + 1;
				}
				
				if(_Lv > Define.Value.PlayerMaxLv)
				{
					mWorldMapSlot[i].Init(i+1, _Lv, WorldMapSlot.WorldMapType.OpenLock, OnClickSetInfo);
				}
				else if(_Lv > References._GamerData.teamLevel)
				{
					mWorldMapSlot[i].Init(i+1, _Lv, WorldMapSlot.WorldMapType.Lock, OnClickSetInfo);
				}
				else
				{
					mWorldMapSlot[i].Init(i+1, _Lv, WorldMapSlot.WorldMapType.Select, OnClickSetInfo);
				}
			}
			
			mClass.gameObject.SetActive(false);
			if(mPartyid >= ContentsInfoTableKey.daily)
			{
				int weekOfYear = Fensanix.Util.GetCurrentWeekOfYear(References._GamerData.resetTime);
				
				// For example, week 10 gives 10 % 3 = 1, which shows the Dealer class.
				mClassType = weekOfYear%3;
				
				if(mClassType == 0)
				{
					mClass.spriteName = Define.SpriteName.ServantType1;
					mClassName.text = StringTable.Get("$$Tanker");
				}
				else if(mClassType == 1)
				{
					mClass.spriteName = Define.SpriteName.ServantType2;
					mClassName.text = StringTable.Get("$$Dealer");
				}
				else if(mClassType == 2)
				{
					mClass.spriteName = Define.SpriteName.ServantType1;
					mClassName.text = StringTable.Get("$$Supporter");
				}
				
				// Content 14 shows the class with an ability-down note. Content 15 turns on the
				// class filter and re-initialises party 15.
				if(mPartyid == 14)
				{
					mClass.gameObject.SetActive(true);
					mClassDesc.text = StringTable.Get("$$DownAbility");
				}
				else if(mPartyid == 15)
				{
					IsClassFilter = true;
					Party _Party = References._GamerData.GetPartyObject(15);
					_Party.InitParty();
					mClass.gameObject.SetActive(true);
					mClassDesc.text = StringTable.Get("$$NoClass");
				}

				if(Debug.isDebugBuild && LobbyRefresh.Inst.IsEveryDay)
				{
					if(mPartyid == 14)
					{
						mClass.gameObject.SetActive(true);
						mClassDesc.text = StringTable.Get("$$DownAbility");
					}
					else if(mPartyid == 15)
					{
						IsClassFilter = true;
						mClass.gameObject.SetActive(true);
						Party _Party = References._GamerData.GetPartyObject(15);
						_Party.InitParty();
						mClassDesc.text = StringTable.Get("$$NoClass");
					}
				}
			}
			
			mRemainCount = Td.GetValueInt(ContentsTableKey.enter_limit);
			
			// The selection is mirrored into partyInfoUI and GamerData, because the later begin
			// request sends GamerData.contentSlot.
			mPerSelectIndex = LockNumber;
			mStageID = Td.GetValueInt("stage_id_" + LockNumber);
			mContentID = LockNumber;
			LobbySceneLogic.Inst.partyInfoUI.eventStageId = mStageID;
			References._GamerData.selectStageID = mStageID;
			References._GamerData.contentSlot = mContentID;
			CurStageTable = GameDataRepository.Inst.GetStageTableData(mStageID);
			SetTabActive(LockNumber);
			
			// If even the first tier is locked, the info panel is hidden and never filled.
			if(mLv > References._GamerData.teamLevel)
			{
				mExplan.SetActive(false);
			}
			else
			{
				mExplan.SetActive(true);
				SetInfoPanel();
			}
			
			SetBonusStage();
		}
		
		/// <summary>
		/// A completed state swaps the play button for the reset button and shows the open-time
		/// text.
		/// </summary>
		public void SetComplete(int _OpenIndex, bool _IsComplete)
		{
			mPlayBtnObj.SetActive(!_IsComplete);
			mRefreshBtnObj.SetActive(_IsComplete);
			
			SetOpenTime(_OpenIndex, _IsComplete);
		}
		
		/// <summary>
		/// Hides both buttons but still shows the open-time text.
		/// </summary>
		public void SetNoEnter(int _OpenIndex)
		{
			mPlayBtnObj.SetActive(false);
			mRefreshBtnObj.SetActive(false);
			
			SetOpenTime(_OpenIndex, true);
		}
		
		void SetOpenTime(int _OpenIndex, bool _IsComplete)
		{
			if(_IsComplete)
			{
				// The string key is built from the entry index returned by
				// LobbyClock.StageEnterIndex.
				mOpenTime.text = StringTable.Get("$$BonusContentsOpen" + _OpenIndex);
			}
			else
			{
				mOpenTime.text = string.Empty;
			}
		}
		
		public void SetBtn(bool _Active, bool _Complete, int _OpenIndex)
		{
			if(_Active)
			{
				SetComplete(_OpenIndex, _Complete);
			}
			else
			{
				SetNoEnter(_OpenIndex);
			}
		}

		/// <summary>
		/// Runs only when today matches open_date. When the team also meets the first tier's level,
		/// a count of zero or below shows play and a positive count shows reset. When the date
		/// matches but the level is too low, the buttons and mResetCount are left unchanged.
		/// </summary>
		public void SetBonusStage()
		{
			int _Index = LobbyClock.StageEnterIndex();
			
			int _Lv = Td.GetValueInt(ContentsTableKey.open_level + "_1");
			string _Date = Td.GetValue(ContentsTableKey.open_date);
			if(References._GamerData.CompareDaily(_Date))
			{
				if(References._GamerData.teamLevel >= _Lv)
				{
					// The lookup is keyed by party id and the current server time.
					BonusStageCount _BonusStageCount = References._GamerData.mBonusStageEnterInfo.GetCount(mPartyid, (int)References._GamerData.nowTime);
					
					if(_BonusStageCount.count <= 0)
					{
						SetBtn(true, false, _Index);
					}
					else
					{
						SetBtn(true, true, _Index);
					}
					
					mResetCount = _BonusStageCount.v_count;
				}
			}
			else
			{
				SetBtn(false, true, _Index);
			}
		}
		
		/// <summary>
		/// _Index is one-based, so 0 leaves every tab toggled off.
		/// </summary>
		public void SetTabActive(int _Index)
		{
			for(int i = 0; i < mWorldMapSlot.Length; i++)
			{
				if(i == _Index - 1)
				{
					mWorldMapSlot[i].SetToggleObj(true);
				}
				else
				{
					mWorldMapSlot[i].SetToggleObj(false);
				}
			}
		}

		/// <summary>
		/// Changes only the stage id; CurStageTable and the panel are not reloaded.
		/// </summary>
		public void SetStageId(int _Id)
		{
			mStageID = _Id;
		}

		void SetLabel()
		{
			mUserTitle.text = StringTable.Get("$$MyInfo");
			mGetItemLabel.text = StringTable.Get("$$GetPossibilityItem");
			mEmemyLabel.text = StringTable.Get("$$StageMonsters");
			mPlayBtn.text = StringTable.Get("$$GameEnter");
			mRefreshBtn.text = StringTable.Get("$$ResetCount");
		}

		/// <summary>
		/// Called only after CurStageTable has been loaded for mStageID.
		/// </summary>
		void SetInfoPanel()
		{
			SetMyInfo();
			SetEnemy();
			SetItem();
		}
		
		public void SetMyInfo()
		{
			mID.text = References._GamerData.userId;
			mLV.text = "Lv." + References._GamerData.teamLevel;
			mPower.text = StringTable.Get("$$Power") + ": " + References._GamerData.GetPartyPower(mPartyid);
		}
		
		
		
		/// <summary>
		/// Destroys the pooled icons only. Hide also resets the class filter and the panel
		/// registration.
		/// </summary>
		protected override void OnHide()
		{
			Clear();
		}
		
		public override void Hide()
		{
			Clear();
			IsClassFilter = false;
			LobbySceneLogic.Inst.mPartySettingInfoUI = null;
			base.Hide();
		}

		void Clear()
		{
			ClearEmeny();
			ClearIcon();
		}

		void ClearIcon()
		{
			foreach(GameObject icon in mItemIcons)
			{
				Destroy(icon);
			}
			mItemIcons.Clear();
		}

		void ClearEmeny()
		{
			foreach(GameObject icon in mEnemyIcons)
			{
				Destroy(icon);
			}
			mEnemyIcons.Clear();
		}

		/// <summary>
		/// Each new icon joins the pool, so later selections reuse it.
		/// </summary>
		void AddShopIcon(int _tableid, Transform _slot)
		{
			GameObject obj =  Fensanix.Util.InstantiatePrefab (mItem, _slot);
			obj.SetActive(true);
			obj.GetComponent<ShopItemSlot>().InitData(_tableid, 0, false);
			mItemIcons.Add(obj);
		}
		
		void AddEnemyIcon(int _tableid, Transform _slot, bool _boss)
		{
			GameObject obj =  Fensanix.Util.InstantiatePrefab (mEnemy, _slot);
			obj.SetActive(true);
			obj.GetComponent<ServantSlotUI>().InitToBoss(_tableid, _boss);
			mEnemyIcons.Add (obj);
		}

		/// <summary>
		/// Makes two passes over the drop columns. The first counts the nonzero item ids; the
		/// second fills pooled icons in order and creates one when the pool is too short. Pool
		/// entries from that count onward are then hidden. For example, a pool of 5 with 3 drops
		/// re-initialises entries 0 to 2 and hides 3 and 4.
		/// </summary>
		void SetItem()
		{
			// Reactivates every pooled icon first, so an entry hidden by an earlier stage can be
			// reused.
			for(int i = 0; i < mItemIcons.Count; i++)
			{
				mItemIcons [i].SetActive(true);
			}

			mStageDesc.text = StringTable.GetStageText(mStageID, StageTableKey.stage_desc_str, CurStageTable);
			mStageName.text = StringTable.GetStageText(mStageID, StageTableKey.statge_name_str, CurStageTable);

			Inventory.Item _ticket = References._GamerData.Inven.InInven(ItemTable.PassTicket);
			int _ticketCount = _ticket == null ? 0 : _ticket.stackCount;

			int _count = 0;
			for(int i = 0; i < StageTableKey.count_drop_item; i++)
			{
				int _itemId = CurStageTable.GetValueInt(StageTableKey.drop_item_id +"_"+ (i+1));
				// An id of 0 marks an empty drop column.
				if(_itemId == 0) continue;
				_count++;
			}

			int _slot = 0;
			for(int i = 0; i < StageTableKey.count_drop_item; i++)
			{
				int _itemId = CurStageTable.GetValueInt(StageTableKey.drop_item_id +"_"+ (i+1));
				if(_itemId == 0) continue;

				if(_slot+1 > mItemIcons.Count)
				{
					AddShopIcon(_itemId, mItemGrid.transform);
				}
				else
				{
					mItemIcons [_slot].GetComponent<ShopItemSlot>().InitData(_itemId, 0, false);
				}
				_slot++;
			}

			for(int i = _count; i < mItemIcons.Count; i++)
			{
				mItemIcons [i].SetActive(false);
			}
			mItemGrid.Reposition();
		}

		/// <summary>
		/// Reads the first mob-id list for the stage and caps _count at 5. It walks the last _count
		/// entries backward and marks the final entry as the boss. For example, 7 mobs give _count
		/// 5, so indices 6 down to 2 are shown and index 6 is the boss. Zero ids are skipped but
		/// still counted, so the hiding threshold uses _count.
		/// </summary>
		void SetEnemy()
		{
			for(int i = 0; i < mEnemyIcons.Count; i++)
			{
				mEnemyIcons [i].SetActive(true);
			}

			int _count = 0;
			ArrayList _mobs = SpawnInfo.GetMobTableIDsByIcon(mStageID)[0] as ArrayList;
			for(int i = 0; i < _mobs.Count; i++)
			{
				_count++;
				if(_count >= 5) break;
			}

			int mNumber = 0;
			for(int i = _mobs.Count - 1; i >= _mobs.Count - _count; i--)
			{
				int _mobId = (int)_mobs[i];
				bool _isBoss = false;
				// The boss flag is decided before the zero-id skip, so a zero last entry yields no
				// boss icon.
				if(i == _mobs.Count - 1) _isBoss = true;
				if(_mobId == 0) continue;

				if(mNumber >= mEnemyIcons.Count)
				{
					AddEnemyIcon(_mobId, mEnemyGrid.transform, _isBoss);
				}
				else
				{
					mEnemyIcons[mNumber].GetComponent<ServantSlotUI>().InitToBoss(_mobId, _isBoss);
				}
				mNumber++;
			}

			for(int i = _count; i < mEnemyIcons.Count; i++)
			{
				mEnemyIcons[i].SetActive(false);
			}

			mEnemyGrid.Reposition();
		}

		/// <summary>
		/// The selection state is written even when the same tier is clicked again; only the redraw
		/// is skipped.
		/// </summary>
		void OnClickSetInfo(int _StageId)
		{
			mContentID = _StageId;
			mStageID = Td.GetValueInt ("stage_id_" + _StageId);
			LobbySceneLogic.Inst.partyInfoUI.eventStageId = mStageID;
			References._GamerData.selectStageID = mStageID;
			References._GamerData.contentSlot = mContentID;

			if(mPerSelectIndex == _StageId) 
			{
				return;
			}
			CurStageTable = GameDataRepository.Inst.GetStageTableData(mStageID);

			SetTabActive(_StageId);
			mPerSelectIndex = _StageId;
			SetInfoPanel ();
		}

		public void OnClickSetParty()
		{
			// In debug builds the unlimited-count switch forces one remaining entry.
			if(Debug.isDebugBuild && LobbyRefresh.Inst.UnlimitedCount)
			{
				mRemainCount = 1;
			}
			if(mRemainCount <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
				return;
			}

			References._GamerData.selectPartyID = mPartyid;
			LobbySceneLogic.Inst.partyInfoUI.eventStageId = mStageID;
			References._GamerData.selectStageID = mStageID;
			References._GamerData.contentSlot = mContentID;
			// NonPartyPlay validates the party and calls RequestBegin only if the party is usable
			// or the player declines to edit it.
			PartySettingInfoUI.NonPartyPlay (mPartyid, RequestBegin);
		}
		
		/// <summary>
		/// Drops zero table ids from the party list. The request type follows stageType; any other
		/// stage type sends nothing.
		/// </summary>
		void RequestBegin()
		{
			List<int> _PartyTableIDs = new List<int>();
			
			foreach(int _TableId in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
			{
				if(_TableId == 0) continue;
				
				_PartyTableIDs.Add(_TableId);
			}
			
			if(References._GamerData.stageType == GamerData.StageType.Daily)
			{
				NetworkProcessor.Inst.Request(new BounsStageBegin(References._GamerData.selectPartyID, References._GamerData.contentSlot, _PartyTableIDs), OnResponseBegin);
			}
			else if(References._GamerData.stageType == GamerData.StageType.Training)
			{
				NetworkProcessor.Inst.Request(new TrainingStageBegin(References._GamerData.selectPartyID, References._GamerData.contentSlot, _PartyTableIDs), OnResponseBegin);
			}
		}
		
		void OnResponseBegin(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result))
			{
				// On failure, only the timeout result shows a message.
				if(_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$NoDailyTime"));
				}
				return;
			}
			
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			
			JsonData dataUser = _msg.data["user"];
			
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			
			// Picks the last entry under user.stage that has an items key, or 0 if none has one.
			// For example, entries 0 and 2 with items give slot 2.
			int _EnterSlot = 0;
			for(int i = 0; i < dataUser["stage"].Keys.Count; i ++)
			{
				if(dataUser["stage"][i].Keys.Contains("items"))
				{
					_EnterSlot = i;
				}
			}
			
			List<int> _DropItems = JsonMapper.ToObject<List<int>>(dataUser["stage"][_EnterSlot]["items"].ToJson());
			string _BeginUuID = dataUser["stage"][_EnterSlot]["uuid"].ToString();
			
			References._GamerData.SetContentsEnter(_msg);
			
			References._GamerData.StageData.BeginStage.StageID = this.mStageID;
			References._GamerData.StageData.BeginStage.SetDropItems(_DropItems.ToArray());
			// Surrounding double quotes are trimmed from the uuid text before it is stored.
			References._GamerData.StageData.BeginStage.uuID = _BeginUuID.Trim('\"');
			
			// This local lookup hides the Td field. The condition check asserts that the stage row
			// exists before its scene file is loaded.
			AData Td = GameDataRepository.Inst.GetStageTableData(mStageID);
			Util.CheckCondition(Td != null);
			
			string _SceneFile = Td.GetValue(StageTableKey.SceneFile);
			References.Inst.sceneMgr.LoadLevel(_SceneFile);
		}

		public void OnClickRefresh()
		{
			StageRefresh();
		}

		/// <summary>
		/// _val[0] is the crystal cost for the current reset count; CheckCrystal returning false
		/// stops the request. The VIP limit is checked next, so a count of 3 with a limit of 3
		/// shows (0/3) and sends nothing.
		/// </summary>
		public void RequsetStageRefresh()
		{
			int[] _val = null;

			_val = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.BonuceStageReset, mResetCount);

			if (!LobbySceneLogic.Inst.CheckCrystal(_val[0]))
				return;
			
			int _maxcount = References._GamerData.mVip.mResetCount.mBonuceStageCharge;
			
			if(mResetCount >= _maxcount)
			{
				LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoReset") + " (" + (_maxcount-mResetCount) + "/" + _maxcount + ")");
				return;
			}
			
			NetworkProcessor.Inst.Request(new BounsStageReset(mPartyid), OnResponseResetCount);	
		}
		
		/// <summary>
		/// After applying payment and entry data, the whole screen is rebuilt so the buttons and
		/// counts reflect the reset.
		/// </summary>
		void OnResponseResetCount(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg (_msg.error, _msg.result)) return;
			
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			
			References._GamerData.SetPayment(_msg);
			References._GamerData.SetContentsEnter(_msg);
			
			NoGuildShow(mPartyid);

			LobbySceneLogic.Inst.UpdatePlayerInfo ();
		}

		/// <summary>
		/// A positive cost opens a confirmation showing the cost and remaining resets, with
		/// RequsetStageRefresh as its confirm action. For example, a limit of 5 and a count of 2
		/// show (3/5). A free reset is requested at once and a message is shown.
		/// </summary>
		public void StageRefresh()
		{
			int[] _val = null;
			
			_val = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.BonuceStageReset, mResetCount);
			
			if (_val[0] > 0)
			{
				AttendUI.AttendRewardData[] data = new AttendUI.AttendRewardData[1];
				data [0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, _val[0], 0);
				
				int _maxcount = References._GamerData.mVip.mResetCount.mBonuceStageCharge;
			
				LobbySceneLogic.Inst.mNeedItemMsgUI.Show(data, StringTable.Get("$$Mission"), StringTable.Get("$$Reset") + " (" + (_maxcount-mResetCount) + "/" + _maxcount + ")", RequsetStageRefresh);
			}
			else
			{
				RequsetStageRefresh();
				References.Inst.sysMsgUI.Show(StringTable.Get("$$Mission_Reset_Msg"));
			}
		}
		
		/// <summary>
		/// Wraps RequsetStageRefresh in the params signature that callback APIs expect.
		/// </summary>
		void OnFreeReset(params object[] _params)
		{
			RequsetStageRefresh();
		}
		
		void Cancel(params object[] _params)
		{
			
		}
	}
}
