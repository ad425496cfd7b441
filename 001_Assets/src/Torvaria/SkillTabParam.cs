/*
 * Supplies a skill tab index as an event parameter for AUIEventTrigger.
 */
using UnityEngine;

namespace Torvaria
{
	public class SkillTabParam : AUIEventTrigger.Param {
		public SkillUI.TabIndex param;

		public SkillTabParam () {
		}

		public override object Data {
			get {
				return param;
			}
		}
	}
}
