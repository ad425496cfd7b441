/*
 * Abstract base for UI trigger managers that requires a SystemMsgUI on the same object. Its
 * battle-mode show and hide hooks do nothing.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Fensanix.Action;
//using Fensanix.Event;
//using Fensanix.Processor;

namespace Torvaria
{
    [RequireComponent(typeof(SystemMsgUI))]
    public abstract class ABaseUITriggerManager : AUITriggerManager
    {
		protected void ShowBattleMode(object _param)
		{
		}

		protected void HideBattleMode(object _param)
		{
		}
    }

}
