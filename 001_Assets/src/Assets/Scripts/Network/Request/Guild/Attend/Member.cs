// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.Attend
{
    /// <summary>서버 요청 Guild.Attend.Member ("/Guild/Attend/Member")</summary>
    public class Member : BaseData
    {
        public Member() : base(ID.Guild_Attend_Member)
        {
        }
    }
}
