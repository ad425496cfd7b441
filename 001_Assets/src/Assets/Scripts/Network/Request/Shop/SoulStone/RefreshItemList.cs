// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Shop.SoulStone
{
    /// <summary>서버 요청 Shop.SoulStone.RefreshItemList ("/Shop/SoulStone/RefreshItemList")</summary>
    public class RefreshItemList : BaseData
    {
        public RefreshItemList() : base(ID.Shop_SoulStone_RefreshItemList)
        {
        }
    }
}
