// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Mission
{
    /// <summary>서버 요청 Mission.Clear ("/Mission/Clear")</summary>
    public class Clear : BaseData
    {
        public readonly int mission_no;
        public readonly int type;

        public Clear(int _mission_no, int _type) : base(ID.Mission_Clear)
        {
            mission_no = _mission_no;
            type = _type;
            AddField("mission_no", _mission_no);
            AddField("type", _type);
        }
    }
}
