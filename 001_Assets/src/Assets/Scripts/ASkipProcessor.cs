/*
 * Declares an abstract Unity component whose subclasses each implement one parameterless Do
 * action.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public abstract class ASkipProcessor : MonoBehaviour {
		public abstract void Do();
	}
}
