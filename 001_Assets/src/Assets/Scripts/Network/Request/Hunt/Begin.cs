// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Hunt
{
    /// <summary>서버 요청 Hunt.Begin ("/Hunt/Begin")</summary>
    public class Begin : BaseData
    {
        public readonly int hunt_no;
        public readonly int time;
        public readonly List<int> guardians;

        public Begin(int _hunt_no, int _time, List<int> _guardians) : base(ID.Hunt_Begin)
        {
            hunt_no = _hunt_no;
            time = _time;
            guardians = _guardians;
            AddField("hunt_no", _hunt_no);
            AddField("time", _time);
            AddField("guardians", _guardians);
        }
    }
}
