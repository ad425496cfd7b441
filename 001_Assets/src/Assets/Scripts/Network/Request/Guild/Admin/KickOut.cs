// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin
{
    /// <summary>서버 요청 Guild.Admin.KickOut ("/Guild/Admin/KickOut")</summary>
    public class KickOut : BaseData
    {
        public readonly int guild_no;
        public readonly int user_no;

        public KickOut(int _guild_no, int _user_no) : base(ID.Guild_Admin_KickOut)
        {
            guild_no = _guild_no;
            user_no = _user_no;
            AddField("guild_no", _guild_no);
            AddField("user_no", _user_no);
        }
    }
}
