/*
 * Turns on the MamanController in this object's children when OnInit is invoked.
 */
using UnityEngine;

namespace Torvaria
{
    public class VirtualMaman : MonoBehaviour
    {
        void OnInit()
        {
            MamanController controller = GetComponentInChildren<MamanController>();
			controller.enabled = true;
        }
    }


}
