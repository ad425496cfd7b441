// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.Begin ("/Stage/Begin")</summary>
    public class Begin : BaseData
    {
        public readonly int stage_no;
        public readonly List<int> guardians;

        public Begin(int _stage_no, List<int> _guardians) : base(ID.Stage_Begin)
        {
            stage_no = _stage_no;
            guardians = _guardians;
            AddField("stage_no", _stage_no);
            AddField("guardians", _guardians);
        }
    }
}
