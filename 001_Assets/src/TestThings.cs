/*
 * Declares an empty component marked for the AdvancedInspector drawer.
 */
namespace Torvaria
{
    using UnityEngine;
    using AdvancedInspector;

    [AdvancedInspector]
    public class TestThings : MonoBehaviour
    {
    }
}
