// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild
{
    /// <summary>서버 요청 Guild.Info ("/Guild/Info")</summary>
    public class Info : BaseData
    {
        public Info() : base(ID.Guild_Info)
        {
        }
    }
}
