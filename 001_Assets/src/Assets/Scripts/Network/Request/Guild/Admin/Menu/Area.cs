// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin.Menu
{
    /// <summary>서버 요청 Guild.Admin.Menu.Area ("/Guild/Admin/Menu/Area")</summary>
    public class Area : BaseData
    {
        public readonly int guild_no;
        public readonly int area;

        public Area(int _guild_no, int _area) : base(ID.Guild_Admin_Menu_Area)
        {
            guild_no = _guild_no;
            area = _area;
            AddField("guild_no", _guild_no);
            AddField("area", _area);
        }
    }
}
