// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Charge
{
    /// <summary>서버 요청 Charge.AddGold ("/Charge/AddGold")</summary>
    public class AddGold : BaseData
    {
        public readonly int count;

        public AddGold(int _count) : base(ID.Charge_AddGold)
        {
            count = _count;
            AddField("count", _count);
        }
    }
}
