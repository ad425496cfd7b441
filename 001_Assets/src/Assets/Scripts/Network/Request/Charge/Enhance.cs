// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Charge
{
    /// <summary>서버 요청 Charge.Enhance ("/Charge/Enhance")</summary>
    public class Enhance : BaseData
    {
        public readonly int guardian_no;
        public readonly int item_no;
        public readonly string slot;

        public Enhance(int _guardian_no, int _item_no, string _slot) : base(ID.Charge_Enhance)
        {
            guardian_no = _guardian_no;
            item_no = _item_no;
            slot = _slot;
            AddField("guardian_no", _guardian_no);
            AddField("item_no", _item_no);
            AddField("slot", _slot);
        }
    }
}
