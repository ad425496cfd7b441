/*
 * Holds references to an item slot's icon, character icon and count label.
 */
using UnityEngine;

namespace Torvaria
{
	public class RaidEndItemSlotUI : MonoBehaviour {

		public UISprite icon;
		public UISprite charicon;
		public UILabel count;
		
	}
}
