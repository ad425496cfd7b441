// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild
{
    /// <summary>서버 요청 Guild.Search ("/Guild/Search")</summary>
    public class Search : BaseData
    {
        public readonly int guild_no;
        public readonly int count;

        public Search(int _guild_no, int _count) : base(ID.Guild_Search)
        {
            guild_no = _guild_no;
            count = _count;
            AddField("guild_no", _guild_no);
            AddField("count", _count);
        }
    }
}
