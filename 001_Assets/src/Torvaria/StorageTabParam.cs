/*
 * Supplies a storage tab index as an event parameter for AUIEventTrigger.
 */
using UnityEngine;

namespace Torvaria
{
	public class StorageTabParam : AUIEventTrigger.Param {
		public StorageUI.TabIndex param;

		public StorageTabParam () {
		}

		public override object Data {
			get {
				return param;
			}
		}
	}
}
