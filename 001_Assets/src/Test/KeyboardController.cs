/*
 * A MonoBehaviour component type that declares no fields or methods.
 */
using UnityEngine;

namespace Test
{
	public class KeyboardController : MonoBehaviour
	{
	}
}
