/*
 * Per-effect flight-target offset; x and y shift world x and z.
 */
using UnityEngine;
namespace Torvaria
{
    public class BattleCoinUIOffset : MonoBehaviour
    {
        public Vector2 offset;
    }
}
