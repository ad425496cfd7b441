using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
    /// <summary>
    /// 개발용 치트 (SevantTestMobileCheat): 아이템(_itemId)을 _count 개 더한다 (Cheat.AddItem): 서버가 더한 개수의 아이템 줄(items)을 돌려준다.
    /// 응답을 반영한 뒤 eventOnEnd 를 부른다 (치트를 차례로 잇는 데 쓴다).
    /// </summary>
    public static class ServantTestAddItem
    {
        public static event Util.BaseDelegate eventOnEnd;

        public static void Set(int _itemId, int _count)
        {
            NetworkProcessor.Inst.Request(new Net.Request.Cheat.AddItem(_itemId, _count), OnResponse);
        }

        static void OnResponse(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            JsonData items = _msg.data["items"];
            References._GamerData.Inven.AddItem(int.Parse(items[0]["item_no"].ToString()), int.Parse(items[0]["count"].ToString()));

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
