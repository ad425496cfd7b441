/*
 * Holds an item's icon sprite and star objects and has Init overloads that take a table ID or
 * table data.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ABDR;
//using Fensanix.Cloud.TableData;

namespace Torvaria
{
	public class ItemIconUI : MonoBehaviour
	{
		public UISprite icon;
		public GameObject[] stars;

		public void Init(int _tableID)
		{
		}

		public void Init(TableData _td)
		{
		}
	}
}
