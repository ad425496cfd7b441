// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.League
{
    /// <summary>서버 요청 League.Team ("/League/Team")</summary>
    public class Team : BaseData
    {
        public readonly List<int> guardians;

        public Team(List<int> _guardians) : base(ID.League_Team)
        {
            guardians = _guardians;
            AddField("guardians", _guardians);
        }
    }
}
