// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Inventory
{
    /// <summary>서버 요청 Inventory.Sell ("/Inventory/Sell")</summary>
    public class Sell : BaseData
    {
        public readonly List<Torvaria.ServerDataScheme.SellItem> items;

        public Sell(List<Torvaria.ServerDataScheme.SellItem> _items) : base(ID.Inventory_Sell)
        {
            items = _items;
            AddField("items", _items);
        }
    }
}
