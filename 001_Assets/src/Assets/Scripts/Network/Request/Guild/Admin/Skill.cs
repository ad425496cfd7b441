// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Admin
{
    /// <summary>서버 요청 Guild.Admin.Skill ("/Guild/Admin/Skill")</summary>
    public class Skill : BaseData
    {
        public readonly int guild_no;
        public readonly int skill;

        public Skill(int _guild_no, int _skill) : base(ID.Guild_Admin_Skill)
        {
            guild_no = _guild_no;
            skill = _skill;
            AddField("guild_no", _guild_no);
            AddField("skill", _skill);
        }
    }
}
