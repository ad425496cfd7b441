// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.UserData
{
    /// <summary>서버 요청 UserData.Join ("/UserData/Join")</summary>
    public class Join : BaseData
    {
        public readonly string id;

        public Join(string _id) : base(ID.UserData_Join)
        {
            id = _id;
            AddField("id", _id);
        }
    }
}
