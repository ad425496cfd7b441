/*
 * Builds the guild skill tree: one GuildSkillSlot row per entry in the guild level table, filled
 * from the learned levels in myGuild.mSkills. On show, a fresh level-to-slot dictionary is
 * created. SetGuildSkill then clears the grid, builds the rows, repositions the grid and resets
 * scrolling. For each row, SetSkill works out the three cell states, adds or reuses the row's
 * slot, then passes the previous row's states to that slot through SetSkillSlot. SetSkillSlot
 * relies on the mGuildSkillSlot field that AddIcon leaves set. Hiding clears the dictionary and
 * destroys the row objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Ixvarex;

namespace Torvaria
{
	//길드 스킬 UI
	public class GuildSkillUI : BaseSceneUI 
	{
		public UIGrid mSkillGrid;
		public UIScrollView mSkillView;
		public GameObject mSkillSlot;
		public UILabel mItemLabel;
		public UILabel mGoldLabel;
		public UILabel mExpLabel;
		public GuildSkillInfoUI mGuildSkillInfoUI;

		/// <summary>
		/// Holds the slot that AddIcon most recently added or reused. SetSkillSlot uses it once and
		/// then sets it back to null.
		/// </summary>
		private GuildSkillSlot mGuildSkillSlot;
		/// <summary>
		/// Keyed by row level. It is created anew in SetPanel and cleared on Hide.
		/// </summary>
		private Dictionary<int, GuildSkillSlot> mGuildSkillList;

		//====================================================================================
		private void Start()
		{
			SetLabel ();
		}
		//====================================================================================
		private void SetLabel()
		{
			mItemLabel.text = StringTable.Get ("$$RewardItem");
			mGoldLabel.text = StringTable.Get ("$$RewardGold");
			mExpLabel.text = StringTable.Get ("$$Exp");
		}
		//====================================================================================
		public override void Hide ()
		{
			// The dictionary is still null if the UI was never shown.
			if (mGuildSkillList != null)
				mGuildSkillList.Clear ();
			ClearIcon ();
			base.Hide ();
		}
		//====================================================================================
		private void ClearIcon()
		{
			// Unity's Destroy takes effect at the end of the frame, so these objects stay children
			// of the grid until then.
			foreach (Transform _Trans in mSkillGrid.transform)
				Destroy (_Trans.gameObject);
		}
		//====================================================================================
		//아이콘 추가
		private void AddIcon(int _Index, GuildSkillSlot.GuildSkill _SkillItem, GuildSkillSlot.GuildSkill _SkillGold, GuildSkillSlot.GuildSkill _SkillExp, bool _Last)
		{
			// An existing row for this level is refilled in place instead of getting a second
			// slot.
			if (mGuildSkillList.ContainsKey (_Index))
			{
				mGuildSkillSlot = mGuildSkillList [_Index];
				mGuildSkillSlot.SetData (_Index, _SkillItem, _SkillGold, _SkillExp, _Last);

				return;
			}
				
			// A new row is instantiated from the slot prefab under the grid, filled, then
			// activated.
			var _SkillSlot = Fensanix.Util.InstantiatePrefab (mSkillSlot, mSkillGrid.transform);
			mGuildSkillSlot = _SkillSlot.GetComponent<GuildSkillSlot>();
			mGuildSkillSlot.SetData (_Index, _SkillItem, _SkillGold, _SkillExp, _Last);
			_SkillSlot.SetActive (true);

			mGuildSkillList.Add (_Index, mGuildSkillSlot);
		}
		//====================================================================================
		//연결 슬롯(현재 슬롯의 다음 슬롯)의 선 세팅
		//차후 배우게될 선을 뜻함.
		private void SetSkillSlot(GuildSkillSlot.GuildSkill _PerSkillItem, GuildSkillSlot.GuildSkill _PerSkillGold, GuildSkillSlot.GuildSkill _PerSkillExp)
		{
			// Applies the row-above states to the slot AddIcon just set, then clears the field so
			// the next call cannot reuse it.
			if (mGuildSkillSlot != null)
				mGuildSkillSlot.SetData (_PerSkillItem, _PerSkillGold, _PerSkillExp);

			mGuildSkillSlot = null;
		}
		//====================================================================================
		public void UIClose()
		{
			Hide ();
		}
		//====================================================================================
		protected override void OnShow (object _param)
		{
			SetPanel ();
		}
		//====================================================================================
		private void SetPanel()
		{
			// This must run before SetGuildSkill, because AddIcon reads and writes the dictionary.
			mGuildSkillList = new Dictionary<int, GuildSkillSlot> ();
			SetGuildSkill ();
		}
		//====================================================================================
		public void SetGuildSkill()
		{
			ClearIcon ();
			SetSkill ();
			mSkillGrid.Reposition ();
			mSkillView.ResetPosition ();
		}
		//====================================================================================
		//난이도 체크, 스킬 포인트 사용 가능 체크
		//스킬 블록 해제 여부, 스킬 배우는 중 포인트 소비됨 체크 필요
		//스킬 선택 여부 체크
		public void SetSkill()
		{
			GuildSkillSlot.GuildSkill _PerSkillItem = null;
			GuildSkillSlot.GuildSkill _PerSkillGold = null;
			GuildSkillSlot.GuildSkill _PerSkillExp = null;

			Hashtable _Data = GameDataRepository.Inst.GetGuildLevelTableData ();
			// Each table entry is one row, and index _I is level _I+1.
			for (int _I = 0; _I < _Data.Count; ++_I)
			{
				bool _Last = false;
				GuildSkillSlot.GuildSkill _SkillItem = new GuildSkillSlot.GuildSkill ();
				GuildSkillSlot.GuildSkill _SkillGold = new GuildSkillSlot.GuildSkill ();
				GuildSkillSlot.GuildSkill _SkillExp = new GuildSkillSlot.GuildSkill ();
				int _Index = _I+1;

				// mSkills holds the learned level of each skill: [2] is item, [1] is gold and [0]
				// is exp.
				int[] _Skl = References._GamerData.myGuild.mSkills;
				//아이템 획득 스킬
				if (_Skl[2] == _I+1)
				{
					// The learned level equals this row, so the cell is learned and selected.
					_SkillItem.SetGuildSkill (false, true, true, false);
				}
				else if (References._GamerData.myGuild.mLevel >= _I+1)
				{
					// Example with mSkills[2] = 2, guild level 4 and five rows: row 1 is learned
					// and passed, row 2 is selected, rows 3 and 4 are open, and row 5 is locked.
					if (_Skl[2]+1 == _I+1)
					{
						_SkillItem.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[2]+1 < _I+1)
					{
						_SkillItem.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[2] > _I+1)
					{	
						// A row below the learned level counts as learned and passed.
						_SkillItem.SetGuildSkill (false, true, false, true);
					}
				}
				else if (References._GamerData.myGuild.mLevel < _I+1)
				{
					// A row above the guild level is locked, whatever was learned.
					_SkillItem.SetGuildSkill (true, false, false, false);
				}

				//골드 획득 스킬
				if (_Skl[1] == _I+1)
				{
					_SkillGold.SetGuildSkill (false, true, true, false);
				}
				else if (References._GamerData.myGuild.mLevel >= _I+1)
				{
					if (_Skl[1]+1 == _I+1)
					{
						_SkillGold.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[1]+1 < _I+1)
					{
						_SkillGold.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[1] > _I+1)
					{	
						_SkillGold.SetGuildSkill (false, true, false, true);
					}
				}
				else if (References._GamerData.myGuild.mLevel < _I+1)
				{
					_SkillGold.SetGuildSkill (true, false, false, false);
				}

				//경험치 획득 스킬
				if (_Skl[0] == _I+1)
				{
					_SkillExp.SetGuildSkill (false, true, true, false);
				}
				else if (References._GamerData.myGuild.mLevel >= _I+1)
				{
					if (_Skl[0]+1 == _I+1)
					{
						_SkillExp.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[0]+1 < _I+1)
					{
						_SkillExp.SetGuildSkill (false, false, false, false);
					}
					else if (_Skl[0] > _I+1)
					{	
						_SkillExp.SetGuildSkill (false, true, false, true);
					}
				}
				else if (References._GamerData.myGuild.mLevel < _I+1)
				{
					_SkillExp.SetGuildSkill (true, false, false, false);
				}

				// Only the final table row is marked last, which hides its outgoing lines.
				if (_I == _Data.Count-1)
					_Last = true;

				AddIcon (_Index, _SkillItem, _SkillGold, _SkillExp, _Last);

				// From the second row on, the row just added receives the previous row's states;
				// the first row gets none.
				if (_PerSkillItem != null && _I > 0)
					SetSkillSlot (_PerSkillItem, _PerSkillGold, _PerSkillExp);
				
				// These become the row-above states for the next iteration.
				_PerSkillItem = _SkillItem;
				_PerSkillGold = _SkillGold;
				_PerSkillExp = _SkillExp;
			}
		}
	}
}
