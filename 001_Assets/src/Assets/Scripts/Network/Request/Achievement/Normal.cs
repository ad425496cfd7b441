// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Achievement
{
    /// <summary>서버 요청 Achievement.Normal ("/Achievement/Normal")</summary>
    public class Normal : BaseData
    {
        public readonly string quest_no;

        public Normal(string _quest_no) : base(ID.Achievement_Normal)
        {
            quest_no = _quest_no;
            AddField("quest_no", _quest_no);
        }
    }
}
