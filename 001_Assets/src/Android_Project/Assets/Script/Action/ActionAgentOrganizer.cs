/*
 * Unity component that only stores a prefab path string; its Awake is empty.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class ActionAgentOrganizer : MonoBehaviour
    {
        public string prefabPath;

        void Awake()
        {
        }
    }
}
