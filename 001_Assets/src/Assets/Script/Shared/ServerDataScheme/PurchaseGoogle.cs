/*
 * Server data shape of a Google Play purchase receipt: order, package and product ids, purchase
 * time and state, token and developer payload.
 */
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 구글 결제 영수증</summary>
    public struct PurchaseGoogle
    {
        public string orderId;

        public string packageName;

        public string productId;

        public long purchaseTime;

        public int purchaseState;

        public string purchaseToken;

        public string developerPayload;
    }
}
