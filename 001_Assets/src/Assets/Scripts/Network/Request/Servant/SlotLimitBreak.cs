// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.SlotLimitBreak ("/Servant/SlotLimitBreak")</summary>
    public class SlotLimitBreak : BaseData
    {
        public readonly int guardian_no;
        public readonly string slot;

        public SlotLimitBreak(int _guardian_no, string _slot) : base(ID.Servant_SlotLimitBreak)
        {
            guardian_no = _guardian_no;
            slot = _slot;
            AddField("guardian_no", _guardian_no);
            AddField("slot", _slot);
        }
    }
}
