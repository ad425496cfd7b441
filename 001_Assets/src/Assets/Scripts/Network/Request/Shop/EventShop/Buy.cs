// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Shop.EventShop
{
    /// <summary>서버 요청 Shop.EventShop.Buy ("/Shop/EventShop/Buy")</summary>
    public class Buy : BaseData
    {
        public readonly int index;

        public Buy(int _index) : base(ID.Shop_EventShop_Buy)
        {
            index = _index;
            AddField("index", _index);
        }
    }
}
