/*
 * Shows the lobby ticket count and refill countdown by running a coroutine each frame while the
 * object is enabled. The coroutine copies the gamer data's ticket count and current time into a
 * Clock and prints "current/max". While tickets are below the maximum, it lets the Clock produce
 * the countdown text and then writes the Clock's ticket count and refill time back into the gamer
 * data.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
    public class LobbyTicketClockUI : MonoBehaviour
    {
        public UILabel ticketCount;
        public Clock clock;
        public UILabel clockLabel;

        void OnEnable()
        {
            if (References._GamerData != null)
            {
                // The coroutine is started by name so that OnDisable can stop it with the same
                // string; both calls are skipped when no gamer data exists.
                StartCoroutine("onTimer");
            }
        }

        void OnDisable()
        {
            if (References._GamerData != null)
            {
                StopCoroutine("onTimer");
            }
        }

        IEnumerator onTimer()
        {
            string time = string.Empty;

            // The maximum and the refill interval from the ticket cost row are read once each time
            // the coroutine starts, not on every frame.
            clock.currentMax = References._GamerData.GetTicketMax();
            clock.limitSecondTime = GameDataRepository.Inst.GetCostTableData(CostTable.ID.ticket).GetValueInt(
                CostTableKey.time);
            while (true)
            {
                clock.current = References._GamerData.ticket;
                clock.uNowTime = References._GamerData.nowTime;
                if (References._GamerData.ticket >= References._GamerData.GetTicketMax())
                {
                    clockLabel.gameObject.SetActive(false);
                }
                else
                {
                    clockLabel.gameObject.SetActive(true);
                    // time is only filled after the first yield, so the first visible frame shows
                    // an empty label and later frames show the countdown in parentheses.
                    clockLabel.text = (time == string.Empty) ? time : "(" + time + ")";
                }
                // The text between the count and the maximum is a pair of hex colour tags for the
                // label.
                ticketCount.text = clock.current.ToString() + "[626262]/[409FFF]" + clock.currentMax;
                yield return null;
                if (clock.current < clock.currentMax)
                {
                    clock.current = References._GamerData.ticket;
                    clock.uDateTime = References._GamerData.ticketRTime;
                    clock.uNowTime = References._GamerData.nowTime;
                    time = clock.GetTime();
                    // Whatever GetTime changed in current and uDateTime becomes the stored ticket
                    // count and refill time. If the clock adds tickets, the gamer data sees them
                    // here.
                    References._GamerData.ticket = clock.current;
                    References._GamerData.ticketRTime = clock.uDateTime;
                }

            }
        }
    }
}
