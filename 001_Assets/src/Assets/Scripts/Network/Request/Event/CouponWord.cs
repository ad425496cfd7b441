// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.CouponWord ("/Event/CouponWord")</summary>
    public class CouponWord : BaseData
    {
        public readonly string coupon;

        public CouponWord(string _coupon) : base(ID.Event_CouponWord)
        {
            coupon = _coupon;
            AddField("coupon", _coupon);
        }
    }
}
