using UnityEngine;

namespace Torvaria
{
	// 구글 스토어 결제 응답: LobbySceneLogic 이 "GooglePurchaseManager" 에 붙이고, ShopCrystalSlot 이
	// AndroidPlugin.InitPurchaseCallback("GooglePurchaseManager", "PurchaseComplete") 로 결제 완료를 이리로 보내게 한다.
	public class GooglePurchaseResponseManager : MonoBehaviour
	{
		// 스토어가 결제를 마쳤다 (_msg: 산 상품의 코드). 그 상품의 크리스탈 칸이 크리스탈을 받는다.
		public void PurchaseComplete(string _msg)
		{
			Debug.Log("PurchaseComplete " + _msg);
			foreach (ShopCrystalSlot slot in FindObjectsOfType<ShopCrystalSlot>())
			{
				// A null or empty code matches no slot. A slot matches on either its purchase name
				// or its purchase code.
				if (!string.IsNullOrEmpty(_msg) && (_msg == slot.purchaseName || _msg == slot.purchaseCode))
				{
					slot.OnRequestAddCash();
					// Only the first matching slot is credited, so one purchase never adds
					// crystals twice.
					return;
				}
			}
		}
	}
}
