// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin.Menu
{
    /// <summary>서버 요청 Guild.Admin.Menu.Notice ("/Guild/Admin/Menu/Notice")</summary>
    public class Notice : BaseData
    {
        public readonly int guild_no;
        public readonly string notice;

        public Notice(int _guild_no, string _notice) : base(ID.Guild_Admin_Menu_Notice)
        {
            guild_no = _guild_no;
            notice = _notice;
            AddField("guild_no", _guild_no);
            AddField("notice", _notice);
        }
    }
}
