// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddAllSoulstones ("/Cheat/AddAllSoulstones"): 개발용, 모든 가디언의 소울스톤을 count 개씩 더한다 (SevantTestMobileCheat)</summary>
    public class AddAllSoulstones : BaseData
    {
        public readonly int count;

        public AddAllSoulstones(int _count) : base(ID.Cheat_AddAllSoulstones)
        {
            count = _count;
            AddField("count", _count);
        }
    }
}
