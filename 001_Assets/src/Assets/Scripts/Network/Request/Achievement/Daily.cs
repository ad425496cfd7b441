// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Achievement
{
    /// <summary>서버 요청 Achievement.Daily ("/Achievement/Daily")</summary>
    public class Daily : BaseData
    {
        public readonly string quest_no;

        public Daily(string _quest_no) : base(ID.Achievement_Daily)
        {
            quest_no = _quest_no;
            AddField("quest_no", _quest_no);
        }
    }
}
