/*
 * Game launcher whose Launch does nothing.
 */
namespace Test
{
    using UnityEngine;
    using Torvaria;

    public class legacyStandalonePlayer : AGameLauncher
    {
        public override void Launch()
        {

        }
    }
}
