// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.rank ("/Guild/WorldBoss/rank")</summary>
    public class rank : BaseData
    {
        public readonly int boss_no;
        public readonly int appear_no;

        public rank(int _boss_no, int _appear_no) : base(ID.Guild_WorldBoss_rank)
        {
            boss_no = _boss_no;
            appear_no = _appear_no;
            AddField("boss_no", _boss_no);
            AddField("appear_no", _appear_no);
        }
    }
}
