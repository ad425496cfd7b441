// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin
{
    /// <summary>서버 요청 Guild.Admin.Approve ("/Guild/Admin/Approve")</summary>
    public class Approve : BaseData
    {
        public readonly int guild_no;
        public readonly int user_no;
        public readonly int approve;

        public Approve(int _guild_no, int _user_no, int _approve) : base(ID.Guild_Admin_Approve)
        {
            guild_no = _guild_no;
            user_no = _user_no;
            approve = _approve;
            AddField("guild_no", _guild_no);
            AddField("user_no", _user_no);
            AddField("approve", _approve);
        }
    }
}
