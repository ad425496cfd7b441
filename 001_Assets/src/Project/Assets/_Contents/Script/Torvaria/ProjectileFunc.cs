/*
 * Moves the object at a fixed velocity each frame. Once a sphere overlap finds any collider on the
 * chosen layers, it raises a signal, spawns the hit sound and effect at its pose and destroys
 * itself. Property holds the tuning values and spawn prefabs, and the direction is fixed once in
 * Start.
 */
using UnityEngine;

using Extension;

namespace Torvaria
{
    public class ProjectileFunc : MonoBehaviour
    {
        [System.Serializable]
        public class Property
        {
            public bool down;
            public float speed = 1f;
            public float radius = 1f;
            public LayerMask colLayerMask;

            public GameObject hitSound;
            public GameObject hitEffect;

            public void Hit(Transform _transform)
            {
                if (hitSound != null)
                {
                    Instantiate(hitSound, _transform.position, _transform.rotation);
                }
                if (hitEffect != null)
                {
                    Instantiate(hitEffect, _transform.position, _transform.rotation);
                }
            }
        }
        public Property prop;
        public ExtensionFunction signalOnCollide;

        Vector3 velocity = new Vector3();

        void Start()
        {
            if (prop.down)
            {
                velocity = Vector3.down * prop.speed;
            }
            else
            {
                // forward is read only once, so later rotation of the object does not change its
                // path.
                velocity = transform.forward * prop.speed;
            }
        }

        void Update()
        {
            // Example: speed 10 and a 0.02 s frame move it 0.2 units before the overlap test.
            transform.position += velocity * Time.deltaTime;
            Collider[] cols = Physics.OverlapSphere(transform.position, prop.radius, prop.colLayerMask);
            if (cols == null || cols.Length == 0)
            {
                return;
            }

            Bomb();
        }

        void Bomb()
        {
            // The signal fires before the spawns and the destroy, while the object still exists.
            signalOnCollide.Call();
            prop.Hit(transform);
            Destroy(gameObject);
        }
    }
}
