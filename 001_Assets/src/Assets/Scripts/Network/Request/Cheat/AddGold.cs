// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddGold ("/Cheat/AddGold"): 개발용, 골드를 gold 만큼 더한다 (SevantTestMobileCheat)</summary>
    public class AddGold : BaseData
    {
        public readonly int gold;

        public AddGold(int _gold) : base(ID.Cheat_AddGold)
        {
            gold = _gold;
            AddField("gold", _gold);
        }
    }
}
