// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.HeroItemEquip ("/Servant/HeroItemEquip")</summary>
    public class HeroItemEquip : BaseData
    {
        public readonly int guardian_no;
        public readonly string slot;
        public readonly int item_no;

        public HeroItemEquip(int _guardian_no, string _slot, int _item_no) : base(ID.Servant_HeroItemEquip)
        {
            guardian_no = _guardian_no;
            slot = _slot;
            item_no = _item_no;
            AddField("guardian_no", _guardian_no);
            AddField("slot", _slot);
            AddField("item_no", _item_no);
        }
    }
}
