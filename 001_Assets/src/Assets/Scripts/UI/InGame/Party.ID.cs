namespace Torvaria
{
    public partial class Party
    {
        /// <summary>
        /// 이름이 붙은 파티 번호 (ContentsInfo 테이블의 콘텐츠 번호)
        /// </summary>
        public enum ID
        {
            Main = 1,
            /// 리그 방어 팀
            League = 3,
            /// 리그에서 싸울 상대 팀 (공격 팀)
            OpponentTeam = 4,
        }
    }
}
