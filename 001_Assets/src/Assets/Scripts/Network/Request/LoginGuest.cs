// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request
{
    /// <summary>서버 요청 LoginGuest ("/LoginGuest")</summary>
    public class LoginGuest : BaseData
    {
        public readonly string id;
        public readonly string password;
        public readonly string lang;

        public LoginGuest(string _id, string _password, string _lang) : base(ID.LoginGuest)
        {
            id = _id;
            password = _password;
            lang = _lang;
            AddField("id", _id);
            AddField("password", _password);
            AddField("lang", _lang);
        }
    }
}
