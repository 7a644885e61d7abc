// Plain stand-in for Unity's UnityEngine (physics), written for this project: only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool enabled = true;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public float maxAngularVelocity = 7;

        public Vector3 position
        {
            get => transform.position;
        }

        /// <summary>
        /// Only moves by velocity and turns about the world y axis; unlike Unity there is no
        /// gravity, drag, collision response or rotation about x and z.
        /// </summary>
        internal void Simulate(float dt)
        {
            if (isKinematic) return;
            transform.position += velocity * dt;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
            transform.rotation = Quaternion.AngleAxis(angularVelocity.y * Mathf.Rad2Deg * dt, Vector3.up) * transform.rotation;
        }
    }

    public static class Physics
    {
        static IEnumerable<Collider> InMask(int layerMask)
        {
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0) yield return c;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var hits = new List<Collider>();
            foreach (var c in InMask(layerMask))
                if (Vector3.Distance(c.transform.position, position) <= radius + c.radius) hits.Add(c);
            return hits.ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            foreach (var c in InMask(layerMask))
            {
                Vector3 p = c.transform.position, d = p - center;
                var closest = center + new Vector3(Mathf.Clamp(d.x, -halfExtents.x, halfExtents.x),
                    Mathf.Clamp(d.y, -halfExtents.y, halfExtents.y), Mathf.Clamp(d.z, -halfExtents.z, halfExtents.z));
                if (Vector3.Distance(closest, p) <= c.radius) return true;
            }
            return false;
        }
    }
}
