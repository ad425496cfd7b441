using System.Collections.Generic;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    /// <summary>
    /// 서버 이벤트(출석, 크리스탈, 우편 이벤트)의 보상 한 묶음
    /// </summary>
    public class EventReward
    {
        /// <summary>
        /// Currency counts in this bundle; items and coupons are listed in the maps.
        /// </summary>
        public int gold;
        public int jewel;
        public int ticket;
        /// 번호 -> 아이템
        public Dictionary<string, CrystalRewardItem> items;
        /// 번호 -> 뽑기 쿠폰
        public Dictionary<string, BoxpaperReward> boxpaper;
    }
}
