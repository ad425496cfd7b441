using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
    /// <summary>
    /// 개발용 치트 (SevantTestMobileCheat): 팀 레벨을 _level 로 올린다 (Cheat.AddTeamLevel).
    /// 응답을 반영한 뒤 eventOnEnd 를 부른다 (치트를 차례로 잇는 데 쓴다).
    /// </summary>
    public static class ServantTestAddTeamLevel
    {
        public static event Util.BaseDelegate eventOnEnd;

        public static void Set(int _level)
        {
            NetworkProcessor.Inst.Request(new Net.Request.Cheat.AddTeamLevel(_level), OnResponse);
        }

        static void OnResponse(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.teamLevel = int.Parse(_msg.data["level"].ToString());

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
