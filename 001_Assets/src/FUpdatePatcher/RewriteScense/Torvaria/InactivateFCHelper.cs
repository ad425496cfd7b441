/*
 * On each enable, flags the listed entries of the sibling FCHelperOnEvent list inactive so
 * HelperEX.Call skips them; flags are never cleared here.
 */
using UnityEngine;

namespace Torvaria
{
    [RequireComponent(typeof(FCHelperOnEvent))]
    public class InactivateFCHelper : MonoBehaviour
    {
        public int[] indices;

        private void OnEnable()
        {
            FCHelperOnEvent fcho = GetComponent<FCHelperOnEvent>();

            foreach (int index in indices)
            {
                fcho.functions.functions[index].inactive = true;
            }
        }
    }
}
