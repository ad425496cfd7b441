// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.LeagueUp
{
    /// <summary>서버 요청 LeagueUp.Register ("/LeagueUp/Register")</summary>
    public class Register : BaseData
    {
        public readonly Dictionary<string, List<int>> teams;

        public Register(Dictionary<string, List<int>> _teams) : base(ID.LeagueUp_Register)
        {
            teams = _teams;
            AddField("teams", _teams);
        }
    }
}
