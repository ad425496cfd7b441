// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin.Menu
{
    /// <summary>서버 요청 Guild.Admin.Menu.Intro ("/Guild/Admin/Menu/Intro")</summary>
    public class Intro : BaseData
    {
        public readonly int guild_no;
        public readonly string intro;

        public Intro(int _guild_no, string _intro) : base(ID.Guild_Admin_Menu_Intro)
        {
            guild_no = _guild_no;
            intro = _intro;
            AddField("guild_no", _guild_no);
            AddField("intro", _intro);
        }
    }
}
