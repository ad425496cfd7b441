using UnityEngine;

namespace Test
{
	public class StatViewer : MonoBehaviour
	{	
	}
}
