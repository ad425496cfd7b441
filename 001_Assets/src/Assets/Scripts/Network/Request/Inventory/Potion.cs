// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Inventory
{
    /// <summary>서버 요청 Inventory.Potion ("/Inventory/Potion")</summary>
    public class Potion : BaseData
    {
        public readonly int potion_no;
        public readonly List<Torvaria.ServerDataScheme.UseExpPotion> potions;

        public Potion(int _potion_no, List<Torvaria.ServerDataScheme.UseExpPotion> _potions) : base(ID.Inventory_Potion)
        {
            potion_no = _potion_no;
            potions = _potions;
            AddField("potion_no", _potion_no);
            AddField("potions", _potions);
        }
    }
}
