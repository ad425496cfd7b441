/*
 * Draws one level row of the guild skill tree, with one cell each for the item, gold and exp
 * skills, and screens clicks on those cells. GuildSkillUI fills a row in two passes. The
 * five-argument SetData uses the row's own states to set icons, block overlays, selection marks
 * and connector lines. The three-argument SetData uses the row above's states to set the lock
 * overlays and Lock flags. Row 1 never gets the second pass, so its locks are cleared directly.
 * Click handlers read the flags stored on each GuildSkillObject and the guild state in myGuild.
 */
using System;
using UnityEngine;
using Fensanix;
//using ActiveMap;
//using Ixvarex;

namespace Torvaria
{
	//길드 스킬 슬롯
	//각각 아이템, 골드, 경혐치 스킬을 배움
	//반드시 체크해야하는 것은
	//필요한 타입의 스킬을 쓸 수 있는 지(배운 스킬 포인트가 사용할 수 있는 지)
	//같은 타입의 스킬을 배운 다른 빌런 혹은 다른 타입의 스킬이 배워진 지
	public class GuildSkillSlot : MonoBehaviour
	{
		/// <summary>
		/// Per-cell state built by GuildSkillUI. Lock is set when the guild level is below the row.
		/// Learning is set when the skill's learned level is at or past the row. IsSelect marks the
		/// learned level itself, and IsPerLearning marks rows below it.
		/// </summary>
		public class GuildSkill
		{
			public bool Lock;
			public bool Learning;
			public bool IsSelect;
			public bool IsPerLearning;

			public void SetGuildSkill( bool _Lock, bool _Learning, bool _IsSelect, bool _IsPerLearning )
			{
				Lock = _Lock;
				Learning = _Learning;
				IsSelect = _IsSelect;
				IsPerLearning = _IsPerLearning;
			}
		}

		/// <summary>
		/// The scene objects for one skill cell, plus flags copied from GuildSkill so the click
		/// handlers can check them later.
		/// </summary>
		[Serializable]
		public class GuildSkillObject
		{
			public UIReuseSprite mIcon;
			public UIReuseSprite mExp;
			public UISprite mLine;
			public UISprite mLine_c;
			public GameObject mSelect;
			public GameObject mLock;
			public GameObject mBlock;
			/// <summary>
			/// Set only by the three-argument SetData; it is true when the same skill in the row
			/// above is not learned.
			/// </summary>
			public bool Lock;
			public bool Learning;
			public bool IsSelect;
			public bool IsPerLearning;

			public void SetIcon( bool _Active )
			{
				// SetSkill passes !Learning, so learned and unlearned cells get opposite grayscale
				// states.
				mIcon.GrayScale(_Active);

				// Not every cell has the exp sprite.
				if (mExp != null)
				  mExp.GrayScale(_Active);
			}
		}

		public GuildSkillObject mItemSkill;	
		public GuildSkillObject mGoldSkill;	
		public GuildSkillObject mExpSkill;	
		public UILabel[] mLv;
		/// <summary>
		/// The row's level, which the click handlers and SetBlock compare against the guild level.
		/// </summary>
		private int mSkillLv;

		//====================================================================================
		private void Start()
		{

		}
		//====================================================================================
		public void SetData( int _Index, GuildSkill _SkillItem, GuildSkill _SkillGold, GuildSkill _SkillExp, bool _Last)
		{
			// mLv must hold at least three labels; each shows the same row level.
			for (int _I = 0; _I < 3; ++_I)
				mLv [_I].text = "Lv " + _Index.ToString();

			mSkillLv = _Index;

			SetSkill (_SkillItem, mItemSkill);
			SetSkill (_SkillGold, mGoldSkill);
			SetSkill (_SkillExp, mExpSkill);

			// The filled connector line shows only for a skill learned at or past this row.
			if (!_SkillItem.Learning)
				mItemSkill.mLine_c.gameObject.SetActive (false);
			else
				mItemSkill.mLine_c.gameObject.SetActive (true);

			if (!_SkillGold.Learning)
				mGoldSkill.mLine_c.gameObject.SetActive (false);
			else
				mGoldSkill.mLine_c.gameObject.SetActive (true);

			if (!_SkillExp.Learning)
				mExpSkill.mLine_c.gameObject.SetActive (false);
			else
				mExpSkill.mLine_c.gameObject.SetActive (true);

			// The last row has no following row, so its outgoing lines are hidden.
			if (_Last)
			{
				mItemSkill.mLine.gameObject.SetActive (false);
				mGoldSkill.mLine.gameObject.SetActive (false);
				mExpSkill.mLine.gameObject.SetActive (false);
			}

			// Row 1 never receives the row-above pass, so its lock overlays are cleared here.
			if (_Index == 1)
			{
				mItemSkill.mLock.SetActive (false);
				mGoldSkill.mLock.SetActive (false);
				mExpSkill.mLock.SetActive (false);
			}
		}
		//====================================================================================
		public void SetSkill( GuildSkill _Skill, GuildSkillObject _SkillObject )
		{
			_SkillObject.SetIcon (!_Skill.Learning);
			// The block overlay turns on for any unlearned skill; SetBlock can also turn it on for
			// a learned one.
			_SkillObject.mBlock.SetActive (!_Skill.Learning);
			SetBlock (_Skill, _SkillObject);

			_SkillObject.IsPerLearning = _Skill.IsPerLearning;
			_SkillObject.IsSelect = _Skill.IsSelect;
			_SkillObject.mSelect.SetActive (_Skill.IsSelect);
		}
		//====================================================================================
		private void SetBlock( GuildSkill _Skill, GuildSkillObject _SkillObject )
		{
			if (_Skill.Learning)
			{
				// A learned skill stays blocked while the guild level is below this row, for
				// example row 5 with guild level 4.
				if (References._GamerData.myGuild.mLevel < mSkillLv)
				{
					_SkillObject.mBlock.SetActive (true);
				}
			}
		}
		//====================================================================================
		public void SetData( GuildSkill _PerSkillItem, GuildSkill _PerSkillGold, GuildSkill _PerSkillExp )
		{
			// The arguments are the previous row's states. A cell is locked and blocked until the
			// same skill was learned in the row above.
			mItemSkill.mLock.SetActive (!_PerSkillItem.Learning);
			mGoldSkill.mLock.SetActive (!_PerSkillGold.Learning);
			mExpSkill.mLock.SetActive (!_PerSkillExp.Learning);

			mItemSkill.mBlock.SetActive (!_PerSkillItem.Learning);
			mGoldSkill.mBlock.SetActive (!_PerSkillGold.Learning);
			mExpSkill.mBlock.SetActive (!_PerSkillExp.Learning);
			
			// Applies the guild-level block with this row's level, so a cell unlocked by the row
			// above still stays blocked while the guild level is too low.
			SetBlock (_PerSkillItem, mItemSkill);
			SetBlock (_PerSkillGold, mGoldSkill);
			SetBlock (_PerSkillExp, mExpSkill);

			mItemSkill.Lock = !_PerSkillItem.Learning;
			mGoldSkill.Lock = !_PerSkillGold.Learning;
			mExpSkill.Lock = !_PerSkillExp.Learning;
		}
		//====================================================================================
		public void OnClickItem()
		{
			// Only the guild master gets past this. The gold and exp handlers run the same checks
			// in the same order.
			if (!References._GamerData.myGuild.IsMaster)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMasterUse"));
				return;
			}

			// Rows already passed, and the currently learned row, are ignored without a message.
			if (mItemSkill.IsPerLearning || mItemSkill.IsSelect)
				return;

			// Lock comes from the row above not being learned.
			if (mItemSkill.Lock)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGainGuildSkill"));
				return;
			}

			// This also stops clicks on rows above the guild's level.
			if (References._GamerData.myGuild.mLevel < mSkillLv)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoSelectGuildSkill"));
				return;
			}
		}
		//====================================================================================
		public void OnClickGold()
		{
			if (!References._GamerData.myGuild.IsMaster)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMasterUse"));
				return;
			}

			if (mGoldSkill.IsPerLearning || mGoldSkill.IsSelect)
				return;

			if (mGoldSkill.Lock)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGainGuildSkill"));
				return;
			}

			if (References._GamerData.myGuild.mLevel < mSkillLv)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoSelectGuildSkill"));
				return;
			}
		}
		//====================================================================================
		public void OnClickExp()
		{
			if (!References._GamerData.myGuild.IsMaster)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMasterUse"));
				return;
			}

			if (mExpSkill.IsPerLearning || mExpSkill.IsSelect)
				return;

			if (mExpSkill.Lock)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGainGuildSkill"));
				return;
			}

			if (References._GamerData.myGuild.mLevel < mSkillLv)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoSelectGuildSkill"));
				return;
			}
		}
	}
}
