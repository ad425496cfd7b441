/*
 * Runs the skill point display from a coroutine while the object is enabled. Each frame it feeds
 * the shared lobby clock the current points and server time, shows the count and remaining time,
 * and toggles the buy button and lock by how full the points are. While points are below the
 * maximum, it lets the clock recompute and writes the updated points and restore time back to the
 * gamer data.
 */
using System.Collections;
using static Fensanix.ANewGDR;
using UnityEngine;
using Torvaria;



namespace Torvaria
{
    public class ServantSkillPointClockUI : MonoBehaviour
    {
        public GameObject objBtnBuySkillPoint;
        public GameObject objAllUpgradeBtnLock;

        public UILabel objSkillPoint;
        public UILabel clockDesc;
        public UILabel clockLabel;
       
        public int PlusTime; //충전시간 추가

        void OnEnable()
        {
            // The coroutine is started and stopped by name, so OnDisable's string call stops this
            // same coroutine.
            StartCoroutine("onTimer");

            clockDesc.text = StringTable.Get("$$ChargePointItme");
        }

        void OnDisable()
        {
            StopCoroutine("onTimer");
        }

        IEnumerator onTimer()
        {
            var time = string.Empty;
            var clock = LobbySceneLogic.Inst.clock;
            clock.currentMax = References._GamerData.mVip.mResetCount.mSkillMax;
            clock.limitSecondTime =
            GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point).GetValueInt(CostTableKey.time);


            while (true)
            {
                clock.current = References._GamerData.skillPoint;
                clock.uNowTime = References._GamerData.nowTime;

                // time is empty until the clock first computes it, so the first frame shows a
                // placeholder.
                clockLabel.text = time == string.Empty ?
              StringTable.Get("$$ChargePointItme")+"(00[BDBDBD]:[FFFFFF]00)" :  StringTable.Get("$$ChargePointItme")+"(" + time + ")";

                objSkillPoint.text = clock.current.ToString();

                yield return null;

                // At zero points the buy button and lock are shown, and the label colours keep
                // whatever they last had.
                if (clock.current <= 0)
                {
                    objBtnBuySkillPoint.SetActive(true);
                    objAllUpgradeBtnLock.SetActive(true);
                }
                else if (clock.current >= clock.currentMax)
                {
                    clockDesc.color = Color.gray;
                    clockLabel.color = Color.gray;

                    objBtnBuySkillPoint.SetActive(false);
                    objAllUpgradeBtnLock.SetActive(false);
                }
                else
                {
                    clockDesc.color = Color.white;
                    clockLabel.color = Color.white;

                    objBtnBuySkillPoint.SetActive(false);
                    objAllUpgradeBtnLock.SetActive(false);
                }

                // At or above the maximum the clock is not asked, so time keeps its last value.
                if (clock.current < clock.currentMax)
                {
                    clock.current = References._GamerData.skillPoint;
                    clock.uDateTime = References._GamerData.skillPointRTime;
                    clock.uNowTime = References._GamerData.nowTime;

                    time = clock.GetTime();

                    References._GamerData.skillPoint = clock.current;
                    References._GamerData.skillPointRTime = clock.uDateTime;

                }
            }
        }
    }
}
