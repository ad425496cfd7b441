/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Torvaria
{
	public class InputManagement : MonoBehaviour 
	{	
	}
}
