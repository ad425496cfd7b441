using UnityEngine;
using Fensanix;

namespace Torvaria
{
	/// <summary>
	/// Holds one leader entry's new and old character sets, icon, nickname label and event sprite.
	/// </summary>
	public class LeaderItemUI : MonoBehaviour
	{
		public GameObject newCharacterSet;
		public GameObject oldCharacterSet;

		public UISprite icon;
		public UILabel nickName;
		public UISprite eventSprite;
	}
}
