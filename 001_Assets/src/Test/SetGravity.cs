/*
 * At Start, sets global physics gravity, then runs the subclass OnStart hook, then the configured
 * start functions.
 */
using UnityEngine;

using Torvaria;

namespace Test
{
	public class SetGravity : MonoBehaviour
	{
		public Vector3	gravity;
		public FCHelperEX	functionsOnStart;
		
		protected virtual void OnStart()
		{
		}
		
		private void Start()
		{
			Physics.gravity	= gravity;
			
			OnStart();
			
			functionsOnStart.Call();
		}
	}
}
