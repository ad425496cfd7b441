// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.VipEvent
{
    /// <summary>서버 요청 VipEvent.Week ("/VipEvent/Week")</summary>
    public class Week : BaseData
    {
        public readonly int vip_level;

        public Week(int _vip_level) : base(ID.VipEvent_Week)
        {
            vip_level = _vip_level;
            AddField("vip_level", _vip_level);
        }
    }
}
