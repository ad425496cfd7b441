/*
 * Declares an empty component with no fields or behaviour.
 */
namespace Test
{
    using UnityEngine;

    public class TestParticleColorChanger : MonoBehaviour
    {
    }
}
