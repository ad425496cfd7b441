/*
 * On init, points an added AttachedGO at col's GameObject when col is set; otherwise the object
 * must have its own collider.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class CollisionEffectSetup : UntouchableSetup
	{
		public Collider col;

		protected override void OnInit()
		{
			base.OnInit();

			if (col != null) {
				gameObject.AddComponent<AttachedGO>().data = col.gameObject;
			}
			else {
				Util.CheckCondition(collider != null);
			}
		}
	} // CollisionEffectSetup

} // Torvaria
