/*
 * Shows the monthly crystal subscription tab: its price, sale price, crystals given on purchase,
 * daily crystals and duration, read from the month_pay event XML. Show reloads that data each time
 * it opens, fills the labels it has, and swaps the buy button for a "purchased" marker while the
 * player's monthPayTime is above zero.
 */
using UnityEngine;
using System.Xml;

namespace Torvaria
{
    //월정액 상품 안내 (특별 상품 창의 한 탭).. month_pay.xml 의 가격, 즉시/매일 크리스탈, 기간과 남은 기간을 보여준다.
    public class MonthPayView : MonoBehaviour
    {
        public class MonthPayInfo
        {
            public int mVersion;
            public int mID;
            public int mBonusCrystal;       //사면 바로 받는 크리스탈
            public int mDailyCrystal;       //매일 받는 크리스탈
            public int mCost;               //가격
            public int mSaleCost;           //할인 가격
            public int mCount;              //기간 (일)
            public string[] mImageUrls = new string[4];
        }

        public UILabel mCost;
        public UILabel mSaleCost;
        public UILabel mBonusCrystal;
        public UILabel mDailyCrystal;
        public UILabel mPeriod;
        public UILabel mRemain;             //남은 기간 (사 있는 동안)
        public GameObject mBuyBtn;
        public GameObject mBuying;          //사 있음 표시

        private MonthPayInfo mInfo;

        public MonthPayInfo Info { get { return mInfo; } }

        /// <summary>
        /// When the references, the event XML or the month_pay node is missing, a blank info object
        /// is returned, so Show displays zeros instead of failing.
        /// </summary>
        public static MonthPayInfo LoadInfo()
        {
            if (References.Inst == null || References.Inst.eventXmls == null)
            {
                return new MonthPayInfo();
            }

            XmlNode node = References.Inst.eventXmls.GetEventNode(EventXmls.FileName.month_pay);
            return (node != null) ? EventXmls.GetMonthPayInfo(node) : new MonthPayInfo();
        }

        public void Show()
        {
            mInfo = LoadInfo();
            gameObject.SetActive(true);

            if (mCost != null) mCost.text = mInfo.mCost.ToString();
            // A sale price of 0 or less leaves the sale label empty.
            if (mSaleCost != null) mSaleCost.text = (mInfo.mSaleCost > 0) ? mInfo.mSaleCost.ToString() : string.Empty;
            if (mBonusCrystal != null) mBonusCrystal.text = mInfo.mBonusCrystal.ToString();
            if (mDailyCrystal != null) mDailyCrystal.text = mInfo.mDailyCrystal.ToString();
            if (mPeriod != null) mPeriod.text = mInfo.mCount.ToString() + StringTable.Get("$$Day");

            // With no gamer data, remain is 0 and the view shows the not-purchased state.
            int remain = (References._GamerData != null) ? References._GamerData.monthPayTime : 0;
            bool buying = remain > 0;
            if (mBuyBtn != null) mBuyBtn.SetActive(!buying);
            if (mBuying != null) mBuying.SetActive(buying);
            if (mRemain != null)
            {
                // Example: remain 100 gives 100/86400 + 1 = 1 day, 90000 gives 2 days, and exactly
                // 86400 also gives 2 days.
                mRemain.text = buying ? ((remain / 86400 + 1).ToString() + StringTable.Get("$$Day")) : string.Empty;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
