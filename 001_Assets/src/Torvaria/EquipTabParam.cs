/*
 * Supplies an equipment tab index as an event parameter for AUIEventTrigger.
 */
using UnityEngine;

namespace Torvaria {
	public class EquipTabParam : AUIEventTrigger.Param {
		public EquipmentUI.TabIndex param;

		public EquipTabParam () {
		}

		public override object Data {
			get {
				return param;
			}
		}
	}
}
