// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.New ("/Stage/New")</summary>
    public class New : BaseData
    {
        public readonly int stage_no;

        public New(int _stage_no) : base(ID.Stage_New)
        {
            stage_no = _stage_no;
            AddField("stage_no", _stage_no);
        }
    }
}
