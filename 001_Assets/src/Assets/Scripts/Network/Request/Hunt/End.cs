// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Hunt
{
    /// <summary>서버 요청 Hunt.End ("/Hunt/End")</summary>
    public class End : BaseData
    {
        public readonly int hunt_no;

        public End(int _hunt_no) : base(ID.Hunt_End)
        {
            hunt_no = _hunt_no;
            AddField("hunt_no", _hunt_no);
        }
    }
}
