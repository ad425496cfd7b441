// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.SlotRandomOption ("/Servant/SlotRandomOption")</summary>
    public class SlotRandomOption : BaseData
    {
        public readonly int guardian_no;
        public readonly string slot;

        public SlotRandomOption(int _guardian_no, string _slot) : base(ID.Servant_SlotRandomOption)
        {
            guardian_no = _guardian_no;
            slot = _slot;
            AddField("guardian_no", _guardian_no);
            AddField("slot", _slot);
        }
    }
}
