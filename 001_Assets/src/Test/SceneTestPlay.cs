/*
 * Subclass of TestPlay adding no members, behaving as TestPlay.
 */
using UnityEngine;

namespace Test
{
	public class SceneTestPlay : TestPlay
	{
	}
}
