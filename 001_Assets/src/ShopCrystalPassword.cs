using UnityEngine;

namespace Torvaria
{
	//크리스탈 상점의 결제 비밀번호 입력 창 (ShopCrystalUI 에 붙어 있다)
	public class ShopCrystalPassword : MonoBehaviour
	{
	}
}
