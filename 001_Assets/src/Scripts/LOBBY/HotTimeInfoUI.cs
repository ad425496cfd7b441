/*
 * Fills the hot-time popup with the hot-time schedule, today's gold and exp bonus percentages, and
 * a description that depends on whether hot time is active now. All values come from the player's
 * event info and the current server time when the popup is shown.
 */
using UnityEngine;

namespace Torvaria
{
    //핫타임 안내.. 핫타임 시간과 오늘의 골드/경험치 보너스
    public class HotTimeInfoUI : BaseSceneUI
    {
        public UILabel mTitle;
        public UILabel mTime;       //핫타임 시간
        public UILabel mGold;       //골드 보너스
        public UILabel mExp;        //경험치 보너스
        public UILabel mDesc;

        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);

            if (mTitle != null)
            {
                mTitle.text = StringTable.Get("$$HotTime");
            }

            // Without event info there is no hot-time event, so the time label is empty, both
            // bonuses show +0%, and the closed description is used.
            HotTimeEvent hotTime = (References._GamerData.mEventInfo != null) ? References._GamerData.mEventInfo.mHotTimeEvent : null;
            bool isOpen = hotTime != null && hotTime.IsOpen((int)References._GamerData.nowTime);

            if (mTime != null)
            {
                mTime.text = (hotTime != null) ? hotTime.GetTime(References._GamerData.nowTime) : string.Empty;
            }

            float gold = 0f, exp = 0f;
            if (hotTime != null)
            {
                System.DateTime now = References._GamerData.GetDateTime();
                gold = hotTime.GetGoldPercent(now);
                exp = hotTime.GetExpPercent(now);
            }

            if (mGold != null)
            {
                // The bonus is a fraction shown as a rounded percentage. Example: 0.15 becomes
                // "+15%".
                mGold.text = StringTable.Get("$$Gold") + " +" + Mathf.RoundToInt(gold * 100f).ToString() + "%";
            }
            if (mExp != null)
            {
                mExp.text = StringTable.Get("$$Exp") + " +" + Mathf.RoundToInt(exp * 100f).ToString() + "%";
            }
            if (mDesc != null)
            {
                // The description depends on IsOpen for the current time, which is the same check
                // used for isOpen above.
                mDesc.text = isOpen ? StringTable.Get("$$HotTimeOpen") : StringTable.Get("$$HotTimeDesc");
            }
        }

        public override void Hide()
        {
            window.SetActive(false);
        }
    }
}
