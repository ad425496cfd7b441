// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Inventory
{
    /// <summary>서버 요청 Inventory.Summon ("/Inventory/Summon")</summary>
    public class Summon : BaseData
    {
        public readonly int stone_no;

        public Summon(int _stone_no) : base(ID.Inventory_Summon)
        {
            stone_no = _stone_no;
            AddField("stone_no", _stone_no);
        }
    }
}
