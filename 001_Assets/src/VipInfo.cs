/*
 * Holds a player's VIP state: level, points, one-time and weekly package purchases, and limits
 * that depend on the level. The server overload of SetInfo reads the user's vip block and stores
 * level and points through SetInfo(int, int). When asked to reset, it then calls the parameterless
 * SetInfo, which loads the VIP table row for the stored level into the reset counts, the crystal
 * bonus and the progress ratio. GetNextCount and GetMaxCount read per-level buy_crystal values
 * from the same table.
 */
using Fensanix;
using System.Collections.Generic;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	[System.Serializable]
    public class VipInfo
    {
        /// <summary>
        /// Per-level counts and caps, all filled by the parameterless SetInfo from the table row
        /// for mLv; a fresh struct replaces the old one each time, so no value carries over from a
        /// previous level.
        /// </summary>
        [System.Serializable]
        public struct ResetCount
        {
            public int mGold;
            public int mTicket;
            public int mHardMode;
            public int mSkill;
            public int mPvP;
            public int mSuperiorPvP;
            public int mNormalShop;      
            public int mPvPShop;         
            public int mSuperiorPvPShop;
            public int mGuildShop;       
            public int mVipshop;
            public int mSoulStoneShop;
            public int mMissionCharge;

            public int mHardMax;
            public int mSkillMax;
            public int mPvPMax;
            public int mSuperiorPvPMax;
            public int mMissionMax;          

            public int mBonuceStageCharge;
        }

        // INFO
		// 等級
        public int mLv;
		// 現在の経験値
        public int mExp;
		// 経験値の計算結果データ
        public float mExpValue;
		// 1回だけ購入できるVIP特典
        public List<int> mOncePackgeEvent;
		// 週の購入情報
		public VipWeekServerData mVipWeekServerData = default(VipWeekServerData);
		
		// VIP情報テーブル
		// フィールドクエスト挑戦回数
        public VipInfo.ResetCount mResetCount;
		// ダイヤ購入の増加倍率
        public float mCrytaslBonus;
		// レアアイテム開放
        public bool IsOpenRareShop;

		/// <summary>
		/// Leaves mOncePackgeEvent null until the server overload of SetInfo assigns it.
		/// </summary>
		public VipInfo()
		{}
		
		// _Lv：VIPレベル　_Exp：現在の経験値
        public void SetInfo(int _Lv, int _Exp)
        {
      		// Only stores the values; call the parameterless SetInfo afterwards to refresh the
      		// table-derived fields and the progress ratio.
      		mLv 		= _Lv;
      		mExp 		= _Exp;
        }
		
		// レベルごとのテーブル情報をセットする
        public void SetInfo()
        {
            // Uses the current mLv, so the level must be set before this call.
            Fensanix.ANewGDR.AData _Td = GameDataRepository.Inst.GetVipTableData(mLv);

            mCrytaslBonus = _Td.GetValueSingle(VipTableKey.crystal_bonus);
            IsOpenRareShop = (_Td.GetValueInt(VipTableKey.rare_store_open) == 1) ? true : false;

            mResetCount = new VipInfo.ResetCount();
            mResetCount.mGold = _Td.GetValueInt(VipTableKey.gold_reset_count);
            mResetCount.mTicket = _Td.GetValueInt(VipTableKey.ticket_reset_count);
            mResetCount.mHardMode = _Td.GetValueInt(VipTableKey.hard_reset_count);
            mResetCount.mSkill = _Td.GetValueInt(VipTableKey.skill_reset_count);
            mResetCount.mPvP = _Td.GetValueInt(VipTableKey.arena_reset_count);
            mResetCount.mSuperiorPvP = _Td.GetValueInt(VipTableKey.arena2_reset_count);
            mResetCount.mNormalShop = _Td.GetValueInt(VipTableKey.store_reset_count);
            // The normal, soul stone and VIP shops all share the store_reset_count column.
            mResetCount.mSoulStoneShop = _Td.GetValueInt(VipTableKey.store_reset_count);
            mResetCount.mVipshop = _Td.GetValueInt(VipTableKey.store_reset_count);
            mResetCount.mPvPShop = _Td.GetValueInt(VipTableKey.arena_store_reset_count);
            mResetCount.mSuperiorPvPShop = _Td.GetValueInt(VipTableKey.arena2_store_reset_count);
            mResetCount.mGuildShop = _Td.GetValueInt(VipTableKey.guild_store_reset_count);            
            mResetCount.mMissionCharge = _Td.GetValueInt(VipTableKey.random_task);
            mResetCount.mHardMax = _Td.GetValueInt(VipTableKey.hard_max);
            mResetCount.mSkillMax = _Td.GetValueInt(VipTableKey.skill_max);
            mResetCount.mPvPMax = _Td.GetValueInt(VipTableKey.arena_max);
            mResetCount.mSuperiorPvPMax = _Td.GetValueInt(VipTableKey.arena2_max);
            mResetCount.mMissionMax = _Td.GetValueInt(VipTableKey.task_max);            

            mResetCount.mBonuceStageCharge = _Td.GetValueInt(VipTableKey.bonus_contents_reset);

            // Progress toward the next level: for example, 150 points with a next-level
            // buy_crystal of 300 gives 0.5. A result of -1 (at max level or no next row) leaves
            // mExpValue as it was.
            int nextNum = GetNextCount();
            if (nextNum >= 0)
            {
                mExpValue = (float)mExp / (float)nextNum;
                if (mExp <= 0)
                {
                    mExpValue = 0;
                }
            }
        }
		
		// サーバーから送られたデータをセットする
		public void SetInfo(ResultRequestServer _msg, bool _IsReset)
		{
            // When the response has no vip block, level and points fall back to 0, while the once
            // and week purchase data keep their previous values.
            if (_msg.data["user"].Keys.Contains("vip"))
            {
                // A missing level or point key leaves that value at 0.
                int _lv = 0, _exp = 0;
                if (_msg.data["user"]["vip"].Keys.Contains("level"))
                {
					// サーバーが持っているvipレベル
                    _lv = int.Parse(_msg.data["user"]["vip"]["level"].ToString());
                }
                if (_msg.data["user"]["vip"].Keys.Contains("point"))
                {
					// サーバーが持っている現在の経験値
                    _exp = int.Parse(_msg.data["user"]["vip"]["point"].ToString());
                }                
                if (_msg.data["user"]["vip"].Keys.Contains("once"))
                {
					// サーバーが持っている1回だけ購買したデータ
                    mOncePackgeEvent = LitJson.JsonMapper.ToObject<List<int>>(_msg.data["user"]["vip"]["once"].ToJson());
                }
                else
                {
                    mOncePackgeEvent = new List<int>();
                }

				// サーバーが持っている週ごとの購買データ
				if(_msg.data["user"]["vip"].Keys.Contains("week"))
				{
					// The week end time is copied to the shared player data. If the current time
					// is already past it, that copy is zeroed and the purchased list emptied, so
					// an expired week reports no weekly purchases.
					mVipWeekServerData = LitJson.JsonMapper.ToObject<VipWeekServerData>(_msg.data["user"]["vip"]["week"].ToJson());
					// サーバーの更新時刻を記録する
					References._GamerData.mNewData.mVipWeekETime = mVipWeekServerData.e_time;

					if(References._GamerData.nowTime > mVipWeekServerData.e_time)
					{
						References._GamerData.mNewData.mVipWeekETime = 0;
						mVipWeekServerData.no = new List<int>();
					}
				}
				else
				{
					// Without week data, a default record with an empty list is used, so
					// BuyWeekPackage still has a list to search.
					mVipWeekServerData = default(VipWeekServerData);
					mVipWeekServerData.no = new List<int>();
				}

                SetInfo(_lv, _exp);
            }
            else
            {
                SetInfo(0, 0);
            }

            // Table values are reloaded only on request; otherwise the counts and mExpValue stay
            // as the last parameterless SetInfo left them, even if the level changed.
            if (_IsReset)
            {
                SetInfo();
            }
        }

		// 指定したVIPレベルまでの購買総数を返す（使用していない）
        private int GetMaxCount(Fensanix.ANewGDR.AData _Td)
        {
            return GetMaxCount(_Td, mLv);
        }
		// 指定したVIPレベルまでの購買総数を返す
        private int GetMaxCount(Fensanix.ANewGDR.AData _Td, int _lv)
        {
            // Sums buy_crystal over table rows 1 through _lv, so for _lv 3 that is rows 1, 2 and
            // 3. Missing rows add nothing, and an _lv of 0 or less gives 0.
            int count = 0;
            for (int i = 0; i < _lv; ++i)
            {
                Fensanix.ANewGDR.AData _LvTd = GameDataRepository.Inst.GetVipTableData(i + 1);
                if (_LvTd != null)
                {
                    count += _LvTd.GetValueInt(VipTableKey.buy_crystal);
                }
            }
            return count;
        }
		// 次のVIPレベルで購入できる個数
        public int GetNextCount(int _lv)
        {
            // Returns -1 at or above max_lv or when row _lv+1 is missing; otherwise returns the
            // buy_crystal of that next row, e.g. _lv 2 reads row 3.
            if (_lv >= VipTableKey.max_lv)
            {
                return -1;
            }
            Fensanix.ANewGDR.AData _Td = GameDataRepository.Inst.GetVipTableData(_lv + 1);
            if (_Td == null)
            {
                return -1;
            }
            int count = _Td.GetValueInt(VipTableKey.buy_crystal);
            return count;
        }
		// 次のVIPレベルで購入できる個数
        public int GetNextCount()
        {
            return GetNextCount(mLv);
        }
		// VIPレベルの最大購入可能数
        public int GetMaxCount()
        {
            // The total covers rows 1 through mLv+1, which is everything up to and including the
            // next level.
            Fensanix.ANewGDR.AData _Td = GameDataRepository.Inst.GetVipTableData(mLv + 1);
            if (_Td != null)
            {
                _Td = GameDataRepository.Inst.GetVipTableData(mLv);
            }

            return GetMaxCount(_Td, mLv + 1);
        }
		// 指定のVIPレベルに対して最大購入可能数を返す
        public int GetMaxCount(int _lv)
        {
            // Same total for an explicit level: rows 1 through _lv+1.
            Fensanix.ANewGDR.AData _Td = GameDataRepository.Inst.GetVipTableData(_lv + 1);
            if (_Td != null)
            {
                _Td = GameDataRepository.Inst.GetVipTableData(_lv + 1);
            }

            return GetMaxCount(_Td, _lv + 1);
        }
		
		// そのVIP特典が１回だけのものか週ごとの購入かで分岐する
		
		// １回だけ購入できるVIPか
		public bool BuyOncePackage(int _VipLv)
		{
			// Searches the list filled by the server SetInfo; true when the one-time package for
			// that VIP level was bought.
			return mOncePackgeEvent.Contains(_VipLv);
		}

		// その週購入できるVIPか
		public bool BuyWeekPackage(int _VipLv)
		{
			// Checks the current week's purchased levels; after the week expires this list is
			// empty, so it returns false.
			return mVipWeekServerData.no.Contains(_VipLv);
		}
    }
}
