/*
 * Inspector buttons that show and hide the patch UI; showOpening is passed to Show.
 */
namespace Torvaria
{
    using UnityEngine;
    using AdvancedInspector;
    using Fensanix;

    [AdvancedInspector]
    public class TestPatchUI : MonoBehaviour
    {
        public bool showOpening = false;

        [Inspect(1)]
        private void TestShow()
        {
            // Instantiates the Switch/PatchUI resource under the UI root when no instance exists
            // yet, then shows it.
            if (PatchUI.Inst == null)
                Util.InstantiateResource(
                    "Switch/PatchUI",
                    References.Inst.uiRoot.transform);

            PatchUI.Inst.Show(this.showOpening);
        }

        [Inspect(1)]
        private void TestHide()
        {
            PatchUI.Inst.Hide();
        }
    }
}
