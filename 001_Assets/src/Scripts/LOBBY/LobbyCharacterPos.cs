using Fensanix;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// Holds scene anchor transforms for the hero, each creature and the guardian display.
	/// </summary>
	public class LobbyCharacterPos : MonoBehaviour
	{
		public Transform heroPos;
		public Transform[] creaturePos;
		public Transform guardianShowPos;
	}
}
