/*
 * Supplies the inspector-set integer as the payload that the base click trigger sends.
 */
using UnityEngine;

namespace NGUI{
	public class UIEventTriggerParamInt : AUIEventTriggerParam {
		public int data;
		public override object Data
		{
			get { return data; }
		}
	}
}
