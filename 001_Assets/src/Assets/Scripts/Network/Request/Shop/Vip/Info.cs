// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Shop.Vip
{
    /// <summary>서버 요청 Shop.Vip.Info ("/Shop/Vip/Info")</summary>
    public class Info : BaseData
    {
        public Info() : base(ID.Shop_Vip_Info)
        {
        }
    }
}
