/*
 * Launcher entry that does nothing in Init and reports priority 0.
 */
namespace Test
{
    using UnityEngine;
    using Fensanix;
    using Fensanix.App;

    public class TestPlay : MonoBehaviour, AAppLauncher.IEntry
    {
        public void Init(bool _appCreation)
        {

        }

        public int GetPriority()
        {
            return 0;
        }
    }
}
