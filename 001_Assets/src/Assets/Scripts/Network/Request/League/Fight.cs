// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.League
{
    /// <summary>서버 요청 League.Fight ("/League/Fight")</summary>
    public class Fight : BaseData
    {
        public readonly List<int> guardians;
        public readonly int user_no;
        public readonly int rank;

        public Fight(List<int> _guardians, int _user_no, int _rank) : base(ID.League_Fight)
        {
            guardians = _guardians;
            user_no = _user_no;
            rank = _rank;
            AddField("guardians", _guardians);
            AddField("user_no", _user_no);
            AddField("rank", _rank);
        }
    }
}
