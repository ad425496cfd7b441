// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddCash ("/Cheat/AddCash")</summary>
    public class AddCash : BaseData
    {
        public readonly int cash;

        public AddCash(int _cash) : base(ID.Cheat_AddCash)
        {
            cash = _cash;
            AddField("cash", _cash);
        }
    }
}
