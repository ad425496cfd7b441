// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.Coupon ("/Event/Coupon")</summary>
    public class Coupon : BaseData
    {
        public readonly string coupon;

        public Coupon(string _coupon) : base(ID.Event_Coupon)
        {
            coupon = _coupon;
            AddField("coupon", _coupon);
        }
    }
}
