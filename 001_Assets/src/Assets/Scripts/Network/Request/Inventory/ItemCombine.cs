// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Inventory
{
    /// <summary>서버 요청 Inventory.ItemCombine ("/Inventory/ItemCombine")</summary>
    public class ItemCombine : BaseData
    {
        public readonly int item_no;

        public ItemCombine(int _item_no) : base(ID.Inventory_ItemCombine)
        {
            item_no = _item_no;
            AddField("item_no", _item_no);
        }
    }
}
