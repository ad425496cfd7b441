/*
 * Empty test component with no fields or behaviour.
 */
using UnityEngine;
using Fensanix;
using Torvaria;

namespace Test
{
    public class AggroViewer : MonoBehaviour
    {
    }
}
