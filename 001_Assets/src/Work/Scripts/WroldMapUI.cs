/*
 * Keeps an inspector-assigned array of world map slots; Start does nothing.
 */
using UnityEngine;

namespace Torvaria
{
	public class WroldMapUI : MonoBehaviour {

		public WorldMapSlot[] mWorldMapSlot;

		void Start () {
		}
	}
}
