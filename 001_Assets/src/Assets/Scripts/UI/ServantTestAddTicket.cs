/*
 * Sends a cheat request to add tickets, copies the returned ticket count and time into the gamer
 * data, then refreshes the lobby player info and raises eventOnEnd.
 */
using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
    /// <summary>
    /// 개발용 치트 (SevantTestMobileCheat): 티켓을 _count 장 더한다 (Cheat.AddTicket).
    /// 응답을 반영한 뒤 eventOnEnd 를 부른다 (치트를 차례로 잇는 데 쓴다).
    /// </summary>
    public static class ServantTestAddTicket
    {
        public static event Util.BaseDelegate eventOnEnd;

        public static void Set(int _count)
        {
            NetworkProcessor.Inst.Request(new Net.Request.Cheat.AddTicket(_count), OnResponse);
        }

        static void OnResponse(ResultRequestServer _msg)
        {
            // On an error the method returns here, so neither the lobby refresh nor eventOnEnd
            // runs, and a chain waiting on the event stops.
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            // If the user or ticket key is missing, the local ticket values stay unchanged but End
            // still runs.
            JsonData user = _msg.data.Keys.Contains("user") ? _msg.data["user"] : null;
            if (user != null && user.Keys.Contains("ticket"))
            {
                JsonData ticket = user["ticket"];
                References._GamerData.GetTicket = int.Parse(ticket["count"].ToString());
                References._GamerData.ticketUTime = double.Parse(ticket["u_time"].ToString());
            }

            End();
        }

        static void End()
        {
            if (LobbySceneLogic.Inst != null)
                LobbySceneLogic.Inst.UpdatePlayerInfo();

            if (eventOnEnd != null)
                eventOnEnd();
        }
    }
}
