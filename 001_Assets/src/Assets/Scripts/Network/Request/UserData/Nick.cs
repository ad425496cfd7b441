// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.UserData
{
    /// <summary>서버 요청 UserData.Nick ("/UserData/Nick")</summary>
    public class Nick : BaseData
    {
        public readonly string nick;

        public Nick(string _nick) : base(ID.UserData_Nick)
        {
            nick = _nick;
            AddField("nick", _nick);
        }
    }
}
