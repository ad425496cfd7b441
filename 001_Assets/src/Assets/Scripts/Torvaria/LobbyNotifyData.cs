using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //로비 알림(New 표시) 계산에 쓰는 값들
    public class LobbyNotifyData
    {
        public int      mServantEquipNotify;    //장착/강화할 게 있는 가디언 + 소환 가능한 가디언 수
        public int      mRewardNotify;          //받을 수 있는 업적 보상 수

        //무료 뽑기 (상점)
        public int      mGoldCount;
        public int      mGoldRemainTime;
        public int      mCrystalCount;
        public int      mCrystalRemainTime;
        public int      mShopEndTime;

        //가디언 하나가 장착/슬롯/진화/스킬에서 새로 할 수 있는 게 있으면 1
        public int SetServantEquipNotify(Servant _Servant)
        {
            if (_Servant == null)
            {
                return 0;
            }

            return _Servant.IsInfoNew() ? 1 : 0;
        }

        //일일/일반 업적 중 완료해서 보상을 받을 수 있는 것의 수
        public void SetRewardEquipNotify()
        {
            mRewardNotify = 0;

            if (References._GamerData == null)
            {
                return;
            }

            foreach (var il in References._GamerData.dailyAchievementList)
            {
                AData td = il.Value.GetAchievementTableData();
                if (td != null && il.Value.DoneCnt >= td.GetValueInt(AchievementTableKey.achievement_value))
                {
                    ++mRewardNotify;
                }
            }

            foreach (var il in References._GamerData.normalAchievementList)
            {
                AData td = il.Value.GetAchievementTableData();
                if (td == null || td.GetValueInt(AccessEventTableKey.ID) > Stage.HellModeIndex)
                {
                    continue;
                }

                if (il.Value.DoneCnt >= td.GetValueInt(AchievementTableKey.achievement_value))
                {
                    ++mRewardNotify;
                }
            }
        }
    }
}
