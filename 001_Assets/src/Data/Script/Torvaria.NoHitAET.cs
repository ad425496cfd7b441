using UnityEngine;

//타격을 하지 않는 AnimEvnetTrigger
namespace Torvaria{
	public class NoHitAET : AnimEventTrigger {
		/// <summary>
		/// Empty override, so hit events do nothing for this trigger.
		/// </summary>
		public override void AE_Hit(string _key){}//타격을 하지 않음.. ㅎ.
	}

}
