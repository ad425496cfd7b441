// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.SpecialStep ("/Stage/SpecialStep")</summary>
    public class SpecialStep : BaseData
    {
        public readonly int stage_no;
        public readonly int die_count;

        public SpecialStep(int _stage_no, int _die_count) : base(ID.Stage_SpecialStep)
        {
            stage_no = _stage_no;
            die_count = _die_count;
            AddField("stage_no", _stage_no);
            AddField("die_count", _die_count);
        }
    }
}
