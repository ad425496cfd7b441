/*
 * Launcher that returns the Management/App2 prefab from Resources with the value true and does
 * nothing extra on init.
 */
using UnityEngine;

namespace Test
{
    public class ActionRefactoring : Fensanix.App.AAppLauncher
    {
        protected override object[] GetAppPrefab()
        {
            return new object[] { true, Resources.Load<GameObject>("Management/App2") };
        }

        protected override void OnInit()
        {
        }
    }
}
