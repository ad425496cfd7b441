// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin.Menu
{
    /// <summary>서버 요청 Guild.Admin.Menu.Approve ("/Guild/Admin/Menu/Approve")</summary>
    public class Approve : BaseData
    {
        public readonly int guild_no;
        public readonly int approve;

        public Approve(int _guild_no, int _approve) : base(ID.Guild_Admin_Menu_Approve)
        {
            guild_no = _guild_no;
            approve = _approve;
            AddField("guild_no", _guild_no);
            AddField("approve", _approve);
        }
    }
}
