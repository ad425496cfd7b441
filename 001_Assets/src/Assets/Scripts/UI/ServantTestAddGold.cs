using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
    /// <summary>
    /// 개발용 치트 (SevantTestMobileCheat): 골드를 _gold 만큼 더한다 (Cheat.AddGold).
    /// 응답을 반영한 뒤 eventOnEnd 를 부른다 (치트를 차례로 잇는 데 쓴다).
    /// </summary>
    public static class ServantTestAddGold
    {
        public static event Util.BaseDelegate eventOnEnd;

        public static void Set(int _gold)
        {
            NetworkProcessor.Inst.Request(new Net.Request.Cheat.AddGold(_gold), OnResponse);
        }

        static void OnResponse(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.SetPayment(_msg);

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
