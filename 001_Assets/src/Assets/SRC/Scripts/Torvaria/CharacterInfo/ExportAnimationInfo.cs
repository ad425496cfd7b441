/*
 * Empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Torvaria
{
    public class ExportAnimationInfo : MonoBehaviour
    {
    }
}
