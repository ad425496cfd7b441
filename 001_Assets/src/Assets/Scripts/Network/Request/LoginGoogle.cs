// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request
{
    /// <summary>서버 요청 LoginGoogle ("/LoginGoogle")</summary>
    public class LoginGoogle : BaseData
    {
        public readonly string access_token;
        public readonly string email;
        public readonly string lang;

        public LoginGoogle(string _access_token, string _email, string _lang) : base(ID.LoginGoogle)
        {
            access_token = _access_token;
            email = _email;
            lang = _lang;
            AddField("access_token", _access_token);
            AddField("email", _email);
            AddField("lang", _lang);
        }
    }
}
