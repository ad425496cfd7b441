// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Shop
{
    /// <summary>서버 요청 Shop.SPvPBuyItem ("/Shop/SPvPBuyItem")</summary>
    public class SPvPBuyItem : BaseData
    {
        public readonly string slot;
        public readonly int item_no;

        public SPvPBuyItem(string _slot, int _item_no) : base(ID.Shop_SPvPBuyItem)
        {
            slot = _slot;
            item_no = _item_no;
            AddField("slot", _slot);
            AddField("item_no", _item_no);
        }
    }
}
