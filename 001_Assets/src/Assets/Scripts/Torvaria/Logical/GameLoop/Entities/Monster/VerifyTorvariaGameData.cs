/*
 * Declares VerifyTorvariaGameData, a MonoBehaviour component whose body is empty.
 */
using UnityEngine;

namespace Torvaria
{
	public class VerifyTorvariaGameData : MonoBehaviour
	{
	}
}
