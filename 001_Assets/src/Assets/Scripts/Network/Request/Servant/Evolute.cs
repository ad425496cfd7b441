// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.Evolute ("/Servant/Evolute")</summary>
    public class Evolute : BaseData
    {
        public readonly int guardian_no;
        public readonly int stone_no;

        public Evolute(int _guardian_no, int _stone_no) : base(ID.Servant_Evolute)
        {
            guardian_no = _guardian_no;
            stone_no = _stone_no;
            AddField("guardian_no", _guardian_no);
            AddField("stone_no", _stone_no);
        }
    }
}
