/*
 * Drives one reusable scroll-list cell for a guardian and switches between a roster mode and an
 * experience-item mode, depending on the inventory's IsClickUse flag. UpdateData takes the cell's
 * table ID and index and rebuilds the view through SetData. In roster mode, SetData wires a click
 * message for an owned or summonable guardian; in exp mode it seeds the gauge state (remainder,
 * max, cur, fullWidth). In exp mode, press and release triggers feed items into the guardian's
 * expWater counters, and StopExp decides whether another item may be spent. Update turns pending
 * items into exp and animates the gauge across level-ups, stopping at the team level.
 */
using UnityEngine;
using System;
using Math = System.Math;
using System.Collections.Generic;
using LitJson;

namespace Torvaria
{
	public class GuardianInfoSlot : UIReuseScrollViewCell
	{
		public GuardianInfoSlotData		mGuardianInfo;
		private int mGuardianId;
		private int mIndex;
		private Servant mGuardian;
		
		private float expPlus = 50f;
		/// <summary>
		/// Gauge fill speed in bar-width units per second; Update raises it to 4000 after a 1.5 s
		/// hold and puts 2000 back once the animation stops.
		/// </summary>
		private float expSpeed = 2000f;
		private float normalExpSpeed = 50f;
		
		//Up Down
		bool IsPress;
		bool IsDrag; 
		bool IsSpeedUp;
		
		float pressedTime;
		float useTime;
		int totalLevel;
		int totalExp;
		int maxLevel;
		int stoneId;
		
		/// <summary>
		/// Exp counted from the start of the current expWater level, including items already added;
		/// the animation subtracts one level requirement (max) each time the bar fills.
		/// </summary>
		float remainder;
		/// <summary>
		/// Bar width in pixels, read in SetData from the name of the exp bar sprite's GameObject.
		/// </summary>
		float fullWidth;
		
		/// <summary>
		/// max is the current level's exp requirement, cur the drawn fill width and dest the width
		/// the fill is moving toward.
		/// </summary>
		float max;
		float cur;
		float dest;
		
		bool IsExpActive;
		
		public override void UpdateData( object _CellData, int _index )
		{
			// The cell data is the guardian's table ID boxed as an int; any other boxed type makes
			// this cast throw.
			mGuardianId = (int)_CellData;
			mIndex = _index;
			
			SetData();
			
			// Timers are cleared after SetData so a reused cell does not carry over a hold from
			// its previous guardian.
			pressedTime = 0f;
			useTime = 0f;
		}


		void Update()
		{
			if (IsPress)
			{
				useTime += Time.deltaTime;
				pressedTime += Time.deltaTime;
				
				// pressedTime and useTime grow together from the press, so the 1.5 s switch to a
				// zero threshold comes before the 5 s one. A hold therefore spends nothing until
				// 1.5 s and then one item on every frame that StopExp allows.
				float exp = 5f;
				if (pressedTime >= 1.5f)
				{
					exp = 0f;
					pressedTime = 1.5f;
				}

				if (StopExp() && useTime > exp)
				{
					mGuardian.expWater.Count += 1;
					mGuardian.expWater.TotalCount += 1;
					mGuardian.expWater.IsStart = true;
					References._GamerData.Inven.ExpCount -= 1;
					
					useTime = 0f;
				}

			}
			
			// Pending items become exp one per frame, each adding the inventory's ExpAmount to
			// remainder.
			if (mGuardian.expWater.Count > 0)
			{
				remainder += References._GamerData.Inven.ExpAmount;
				mGuardian.expWater.Count -= 1;
			}

			if (pressedTime >= 1.5f && !IsSpeedUp)
			{
				expSpeed = 4000f;
				IsSpeedUp = true;
			}

			// The animation runs only in exp mode, while there is exp to show and at least one
			// item has been used in this session.
			if (References._GamerData.Inven.IsClickUse && remainder > 0 && mGuardian.expWater.TotalCount > 0)
			{
				Fensanix.ANewGDR.AData chTable = GameDataRepository.Inst.GetCharacterTableData(mGuardian.tableID);
				int max_lv = chTable.GetValueInt(CharacterTableKey.max_lv);


				// Target fill is capped at a full bar; for example, remainder 250 with max 100
				// gives a full bar, and the overflow is handled once the fill reaches it.
				dest = fullWidth * Mathf.Min(1f, remainder / max);
				
				cur += Time.deltaTime * expSpeed;
				if (cur >= dest)
				{
					// temp keeps the exp from before this level's requirement is subtracted, so it
					// can be restored if the bar did not really fill.
					float temp = remainder;
					remainder -= max;
					
					int level = mGuardian.expWater.Level + 1;
					// The guardian is already at the team level and cannot rise, so the stored exp
					// is settled, the gauge is redrawn and the animation stops.
					if (References._GamerData.teamLevel < level && References._GamerData.teamLevel == mGuardian.expWater.Level)
					{
						Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(mGuardian.expWater.Level);
						float exp = lTable.GetValueInt(LevelTableKey.exp);
						
						if (remainder >= exp)
						{
							mGuardianInfo.SetGuardianExp(1f);
							cur = fullWidth;
							mGuardian.expWater.Exp = exp;
						}
						else
						{
							mGuardian.expWater.Exp = temp;
						}
						mGuardianInfo.SetGuardianExp(mGuardian.expWater.Exp / exp);
						cur = fullWidth * (mGuardian.expWater.Exp / exp);
						remainder = mGuardian.expWater.Exp;
						mGuardian.expWater.IsStart = false;
						return;
					}
					
					
					// A level is gained only when exp strictly exceeds the requirement; exactly
					// max leaves remainder at 0 and goes to the stop branch below with a full
					// gauge.
					if (temp > max)
					{
						mGuardian.expWater.Level += 1;
						mGuardianInfo.mLv.text = "Lv." + mGuardian.expWater.Level.ToString();
						
						mGuardianInfo.SetLevelUpEffectTime(0.8f);
					}
					// Trace with requirements 100, 120 and 140 and remainder 250: the bar fills
					// and 150 carries on, then it fills again and 30 carries on. Then 30 - 140 is
					// negative, so this branch stores 30, draws 30/140 and sets remainder back to
					// 30 for the next item.
					if (remainder <= 0)
					{
						mGuardian.expWater.Exp = temp;
						mGuardianInfo.SetGuardianExp(temp / max);
						mGuardian.expWater.IsStart = false;
						
						remainder = temp;
						cur = fullWidth * (temp / max);
						return;
					}
					else
					{
						// Overflow moves into the next level: the fill restarts from zero against
						// that level's requirement.
						Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(mGuardian.expWater.Level);
						cur = 0f;
						max = lTable.GetValueInt(LevelTableKey.exp);
						
					}
				}
				
				
				mGuardianInfo.SetGuardianExp(cur / fullWidth);
				
			}
			else
			{
				// Outside an animation the hold speed-up is cleared.
				IsSpeedUp = false;
				expSpeed = 2000f;
			}
		}

		public void SetData()
		{
			// A null result means the guardian is not owned; roster mode then shows a placeholder
			// Servant carrying only the table ID as summonable.
			mGuardian = References._GamerData.GetServantByTableID(mGuardianId);
			Fensanix.ANewGDR.AData chData = GameDataRepository.Inst.GetCharacterTableData(mGuardianId);
			maxLevel = chData.GetValueInt(CharacterTableKey.max_lv);
			
			if (!References._GamerData.Inven.IsClickUse)
			{
				if (mGuardian != null)
				{
					mGuardianInfo.SetGuardianSelect(chData, mGuardian, mIndex);
					// Cells are reused, so an existing click event has its message parameter
					// rewritten instead of a second component being added; the text after the
					// comma is the slot index.
					if (gameObject.GetComponent<UIClickEvent>() == null)
					{
						UIClickEvent.AddSendMsgEvent(true, gameObject.gameObject, gameObject, "OnClickServantInfo," + mIndex);
					}
					else
					{
						gameObject.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickServantInfo," + mIndex;
					}
					
				}
				else
				{
					mGuardian = new Servant();
					mGuardian.tableID = mGuardianId;
					mGuardianInfo.SetGuardianSummon(chData, mGuardian);

					if (gameObject.GetComponent<UIClickEvent>() == null)
					{
						UIClickEvent.AddSendMsgEvent(true, this.gameObject.gameObject, this.gameObject, "OnClickAddSubPC," + mGuardianId);
					}
					else
					{
						gameObject.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickAddSubPC," + mGuardianId;
					}
				}
			}
			else
			{
				// A level of 0 or less marks expWater as unseeded, so it is copied from the
				// guardian's real level and exp before any items are applied.
				if (mGuardian.expWater.Level <= 0)
				{
					mGuardian.expWater.Level = mGuardian.level;
					mGuardian.expWater.Exp = mGuardian.exp;
				}
				
				// While an animation is in progress (IsStart), the gauge state is kept so a
				// refresh does not reset it.
				if (!mGuardian.expWater.IsStart)
				{
					remainder = mGuardian.expWater.Exp;
					fullWidth = int.Parse(mGuardianInfo.mSExpBar.name);
					
					
					Fensanix.ANewGDR.AData lvTable = LevelTable.GetLevelTable(mGuardian.expWater.Level);
					max = lvTable.GetValueInt(LevelTableKey.exp);
					cur = fullWidth * (mGuardian.expWater.Exp / max);
					dest = fullWidth * (remainder / max);
					
					mGuardianInfo.SetGuardianExp(chData, mGuardian);
					mGuardianInfo.SetGuardianExp(cur / fullWidth);	

				}
				
				// Press and release handlers are attached only once per GameObject, because the
				// cell is reused.
				if (gameObject.gameObject.GetComponent<UIEventTrigger>() == null)
				{
					gameObject.gameObject.AddComponent<UIEventTrigger>().onPress.Add(new EventDelegate(OnPressExpUp));
					gameObject.gameObject.GetComponent<UIEventTrigger>().onRelease.Add(new EventDelegate(OnReleseExpUp));
				}
			}


		}
		public void OnClickDummy()
		{
			References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedStone"));
			
		}
		
		public void Refresh()
		{
			SetData();
		}

		void OnClickServantInfo()
		{
			if ( mGuardian != null)
			{
			}
		}

		void OnClickAddSubPC()
		{
			// Summoning needs GetStoneMax(grade) stones for this guardian's grade; with fewer, a
			// message is shown and no request is sent.
			Fensanix.ANewGDR.AData chTable = GameDataRepository.Inst.GetCharacterTableData(mGuardianId);
			int grade = chTable.GetValueInt(CharacterTableKey.grade);
			
			Inventory.Item stone = References._GamerData.Inven.InInvenToCharacterID(mGuardianId);
			int stoneCount = (stone != null) ? stone.stackCount : 0;
			int stoneMax = CostTable.GetStoneMax(grade);
			
			if (stoneCount < stoneMax)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedStone"));
				return;
			}
			
			int goldMax = CostTable.GetGradeGoldMax(grade);

			// The stone's table ID and the gold cost pass through the confirmation dialog to
			// OnRequestAddSubPC; the cost is shown with thousands separators.
			References.Inst.sysMsgUI.SetFuncYes(OnRequestAddSubPC, new object[]{stone.tableID, goldMax});
			References.Inst.sysMsgUI.SetFuncNo(OnCancelAddSubPC);
			References.Inst.sysMsgUI.Show(string.Format("{0:N0}" ,goldMax) + " " + StringTable.Get("$$GoldUseContinuation"), false);
		}
		void OnCancelAddSubPC(params object[] _params)
		{
			
		}
		void OnRequestAddSubPC(params object[] _params)
		{
			int temp = (int)_params[0];
			int goldMax = (int)_params[1];
			// stoneId is kept so the response handler can show the card for this stone.
			stoneId = temp;
			if (!LobbySceneLogic.Inst.CheckGoldInLobby(goldMax)) return;
			
			NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Inventory.Summon(temp), OnResponseAddSubPC );
		}

		void OnResponseAddSubPC(Torvaria.Msg.ResultRequestServer _msg)
		{			
			// On an error result nothing is changed locally.
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result)) 
				return;
			
			// Server time, new guardians and changed items are merged before the card is shown and
			// the cell is rebuilt through Refresh, which now finds the owned guardian.
			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson()) );			
			
			Dictionary<string, ServerDataScheme.Servant> temp = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>( _msg.data["guardians"].ToJson() );
			References._GamerData.guardians.AddGuardian(temp);
			Dictionary<string, ServerDataScheme.NItem> items = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson()); 
			
			References._GamerData.Inven.AddItem(items);
			
			References._GamerData.SetPayment(_msg);
			
			LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.SetType( 0, 0, null, ShopGachaSlot.GachCountType.One);
			LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$RankUpgradeMsg");
			LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.Show( new object[]{ stoneId, false });
			Refresh();
		}
		

		void SetExp()
		{
			float exp = mGuardian.expWater.Exp;
			Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(mGuardian.expWater.Level);
			// Gauge fraction is exp over the requirement of expWater's level; 30 of 140 gives
			// about 0.21.
			float max = lTable.GetValueInt(LevelTableKey.exp);
			float gauge = exp / max;
			
			mGuardianInfo.SetGuardianExp(gauge);
		}
		
		public void OnPressExpUp()
		{
			// A press is ignored when the guardian is at or above the team level and already holds
			// at least that level's requirement.
			if (References._GamerData.teamLevel <= mGuardian.level)
			{
				Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(mGuardian.level);
				int exp = lTable.GetValueInt(LevelTableKey.exp);
				if (mGuardian.exp >= exp)
				{
					return;
				}
			}
			IsPress = true;
		}

		/// <summary>
		/// Returns true when one more item may be used. It simulates the guardian's real exp plus
		/// ExpAmount for every item used this session, climbing levels while below the team level.
		/// Example: team level 5, guardian level 4 with 0 exp, requirements 100 and 200, ExpAmount
		/// 60 and 5 items. The 300 exp passes level 4 and leaves 200 at level 5, which is not below
		/// 200, so it returns false.
		/// </summary>
		bool StopExp()
		{
			if (References._GamerData.Inven.ExpCount <= 0)
				return false;

			int level = mGuardian.level;
			int exp = mGuardian.exp + (References._GamerData.Inven.ExpAmount * mGuardian.expWater.TotalCount);

			while (References._GamerData.teamLevel > level)
			{
				Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(level);
				int expMax = lTable.GetValueInt(LevelTableKey.exp);

				if (exp < expMax)
				{
					break;
				}
				exp -= expMax;
				level += 1;

			}

			if (References._GamerData.teamLevel == level)
			{
				Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(level);
				int expMax = lTable.GetValueInt(LevelTableKey.exp);
				
				if (exp < expMax)
				{
					return true;
				}
				return false;

			}

			return true;
		}


		/// <summary>
		/// Same climb as StopExp, but it records the resulting level and exp in totalLevel and
		/// totalExp; at the team level the exp is clamped to that level's requirement.
		/// </summary>
		void RemainExp()
		{
			int exp = mGuardian.exp + (References._GamerData.Inven.ExpAmount * mGuardian.expWater.TotalCount);
			int level = mGuardian.level;
			while (References._GamerData.teamLevel > level)
			{
				Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(level);
				int expMax = lTable.GetValueInt(LevelTableKey.exp);
				
				if (exp < expMax)
				{
					break;
				}
				exp -= expMax;
				level += 1;
			}
			
			if (References._GamerData.teamLevel == level)
			{
				Fensanix.ANewGDR.AData lTable = LevelTable.GetLevelTable(level);
				int expMax = lTable.GetValueInt(LevelTableKey.exp);

				totalLevel = References._GamerData.teamLevel;
				if (exp < expMax)
				{
					totalExp = exp;
				}
				else
				{
					totalExp = expMax;
				}
				return;
				
			}
			
			totalLevel = level;
			totalExp = exp;
		}
		public void OnReleseExpUp()
		{
			// A release spends one item at once if StopExp allows, so a short tap uses exactly one
			// item; either way every hold field is cleared.
			if (IsPress && pressedTime < 3)
			{				
				pressedTime = 0;
				
				if (StopExp())
				{
					mGuardian.expWater.Count += 1;
					mGuardian.expWater.TotalCount += 1;
					References._GamerData.Inven.ExpCount -= 1;
					
					useTime = 0;
					mGuardian.expWater.IsStart = true;
					
					IsPress = false;
					
					return;
				}
			}
			pressedTime = 0;
			IsPress = false;
			useTime = 0;
		}
		
		/// <summary>
		/// Dragging the list cancels a hold so scrolling does not spend items; useTime is left as
		/// it is.
		/// </summary>
		private void OnDrag( Vector2 delta )
		{
			IsPress = false;
			pressedTime = 0;
		}
	}
}
