// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Inventory
{
    /// <summary>서버 요청 Inventory.Enhance ("/Inventory/Enhance")</summary>
    public class Enhance : BaseData
    {
        /// <summary>
        /// slot is a string key rather than a number, and materials uses SellItem entries, the same
        /// element type the Sell request uses.
        /// </summary>
        public readonly int guardian_no;
        public readonly int item_no;
        public readonly string slot;
        public readonly List<Torvaria.ServerDataScheme.SellItem> materials;

        public Enhance(int _guardian_no, int _item_no, string _slot, List<Torvaria.ServerDataScheme.SellItem> _materials) : base(ID.Inventory_Enhance)
        {
            guardian_no = _guardian_no;
            item_no = _item_no;
            slot = _slot;
            materials = _materials;
            // Four keys are added, each spelled like its field, and materials goes in as one
            // list-valued field rather than one entry per item.
            AddField("guardian_no", _guardian_no);
            AddField("item_no", _item_no);
            AddField("slot", _slot);
            AddField("materials", _materials);
        }
    }
}
