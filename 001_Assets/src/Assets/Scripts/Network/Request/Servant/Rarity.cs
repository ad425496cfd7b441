// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.Rarity ("/Servant/Rarity")</summary>
    public class Rarity : BaseData
    {
        public readonly int guardian_no;

        public Rarity(int _guardian_no) : base(ID.Servant_Rarity)
        {
            guardian_no = _guardian_no;
            AddField("guardian_no", _guardian_no);
        }
    }
}
