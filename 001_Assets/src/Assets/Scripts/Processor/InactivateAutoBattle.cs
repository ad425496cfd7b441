/*
 * While this object exists, the auto-battle button stops taking clicks, its labels turn gray and
 * its effect is hidden. OnDestroy re-enables the collider.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class InactivateAutoBattle : MonoBehaviour
    {
        void Start()
        {
            References2D.Inst.refInGameUI.autoBattle.collider.enabled = false;
            foreach (var label in References2D.Inst.refInGameUI.lableAutoBattles)
                label.color = Color.gray;
            References2D.Inst.refInGameUI.fxAutoBattle.SetActive(false);
        }

        void OnDestroy()
        {
            References2D.Inst.refInGameUI.autoBattle.collider.enabled = true;
        }
    }
}
