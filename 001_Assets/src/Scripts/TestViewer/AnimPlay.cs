using UnityEngine;

namespace Test
{
    /// <summary>
    /// Empty test component with no fields or behaviour.
    /// </summary>
    public class AnimPlay : MonoBehaviour {
    }
}
