using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 문 열쇠. 누르면 연결된 문(GateFunction)들을 내린다. 자동 이동(NavigationSystem)은 먼저 이것을 찾아간다.
	/// </summary>
	public class GateMoveDownOnTouch : TouchEffect
	{
		public GateFunction[] gates;

		protected override void OnTouch()
		{
			if (gates != null)
			{
				foreach (GateFunction g in gates)
				{
					if (g != null)
					{
						g.Down();
					}
				}
			}

			if (collider != null)
			{
				collider.enabled = false;
			}
		}
	}
}
