// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request
{
    /// <summary>서버 요청 GuestLogin ("/GuestLogin")</summary>
    public class GuestLogin : BaseData
    {
        public readonly string id;

        public GuestLogin(string _id) : base(ID.GuestLogin)
        {
            id = _id;
            AddField("id", _id);
        }
    }
}
