// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request
{
    /// <summary>서버 요청 LoginGuestNoPass ("/LoginGuestNoPass")</summary>
    public class LoginGuestNoPass : BaseData
    {
        public readonly string id;
        public readonly string lang;

        public LoginGuestNoPass(string _id, string _lang) : base(ID.LoginGuestNoPass)
        {
            id = _id;
            lang = _lang;
            AddField("id", _id);
            AddField("lang", _lang);
        }
    }
}
