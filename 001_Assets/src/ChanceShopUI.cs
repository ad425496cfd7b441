using UnityEngine;

namespace Torvaria
{
	//뽑기 뒤에 가끔 뜨는 기회 상점 안내.. 아직 사지 않았으면(GamerData.IsBuyChanceShop) 특별 상품 창으로 안내한다.
	public class ChanceShopUI : BaseSceneUI
	{
		public UILabel mTitle;
		public UILabel mDesc;

		public void Show()
		{
			Show(null);
		}

		protected override void OnShow(object _param)
		{
			if (mTitle != null)
			{
				mTitle.text = StringTable.Get("$$ChanceShop");
			}
			if (mDesc != null)
			{
				mDesc.text = StringTable.Get("$$ChanceShopDesc");
			}
		}

		//특별 상품 창으로
		public void OnClickGo()
		{
			window.SetActive(false);
			LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.Show(0);
		}

		public override void Hide()
		{
			// base.Hide is not called here. Only the window object is switched off.
			window.SetActive(false);
		}
	}
}
