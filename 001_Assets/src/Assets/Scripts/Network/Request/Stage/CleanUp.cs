// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.CleanUp ("/Stage/CleanUp")</summary>
    public class CleanUp : BaseData
    {
        public readonly int stage_no;
        public readonly int count;

        public CleanUp(int _stage_no, int _count) : base(ID.Stage_CleanUp)
        {
            stage_no = _stage_no;
            count = _count;
            AddField("stage_no", _stage_no);
            AddField("count", _count);
        }
    }
}
