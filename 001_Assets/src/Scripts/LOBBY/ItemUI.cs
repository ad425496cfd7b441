/*
 * Sets the icon sprite's name to the icon value read from the item's table data.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ABDR;
//using Fensanix.Cloud.TableData;

namespace Torvaria
{
	public class ItemUI : MonoBehaviour
	{
		public UISprite icon;

		public void Init(TableData _td)
		{
			icon.spriteName = _td.GetValue(ItemTableKey.icon);
		}
	}
}
