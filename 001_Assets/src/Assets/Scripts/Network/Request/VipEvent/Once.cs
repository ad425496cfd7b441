// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.VipEvent
{
    /// <summary>서버 요청 VipEvent.Once ("/VipEvent/Once")</summary>
    public class Once : BaseData
    {
        public readonly int vip_level;

        public Once(int _vip_level) : base(ID.VipEvent_Once)
        {
            vip_level = _vip_level;
            AddField("vip_level", _vip_level);
        }
    }
}
