// Stand-in for Unity's physics: axis-aligned box colliders, raycasts, layer masks and a simple rigidbody integrator.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration }
    public enum RigidbodyInterpolation { None, Interpolate }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal Vector3 Min => transform.position + center - size * 0.5f;
        internal Vector3 Max => transform.position + center + size * 0.5f;
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
    }

    public struct LayerMask
    {
        public static string[] LayerNames = { "Default" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// Only names listed in LayerNames resolve, so built-in Unity layers such as "Water" give
        /// -1 here unless added.
        /// </summary>
        public static int NameToLayer(string name) => Array.IndexOf(LayerNames, name);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// queryTriggerInteraction is ignored and only BoxColliders can be hit; Unity tests every
        /// collider type and can skip triggers.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            float len = direction.magnitude;
            if (len <= 0f) return false;
            Vector3 d = direction / len;
            float best = maxDistance;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 min = box.Min, max = box.Max;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float o = Axis(origin, a), v = Axis(d, a), lo = Axis(min, a), hi = Axis(max, a);
                    if (MathF.Abs(v) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                    tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                    miss = tMin > tMax;
                }
                // tMin < 0: the ray starts inside the box, which Unity does not report
                if (miss || tMin < 0f || tMin > best) continue;
                best = tMin;
                hit = new RaycastHit { distance = tMin, point = origin + d * tMin, collider = box };
            }
            return hit.collider != null;
        }

        static float Axis(Vector3 v, int a) => a == 0 ? v.x : a == 1 ? v.y : v.z;

        public static void Simulate(float step)
        {
            BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(step, boxes);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero, angularVelocity = Vector3.zero, centerOfMass = Vector3.zero;
        public float drag, mass = 1f;
        /// <summary>
        /// interpolation is stored but never applied by Step.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        public bool isKinematic;
        public bool IsResting;
        Vector3 accel = Vector3.zero;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => accel += mode == ForceMode.Force ? force / mass : force;
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        internal void Step(float dt, BoxCollider[] boxes)
        {
            Vector3 a = accel;
            accel = Vector3.zero;
            if (isKinematic) return;
            Vector3 from = transform.position;
            velocity += (Physics.gravity + a) * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            Vector3 to = from + velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            IsResting = false;
            float top = float.NegativeInfinity;
            foreach (BoxCollider box in boxes)
            {
                Vector3 min = box.Min, max = box.Max;
                // Only a landing on a box top from above is resolved; bodies pass through box
                // sides and undersides, where Unity would collide.
                if (to.x >= min.x && to.x <= max.x && to.z >= min.z && to.z <= max.z && to.y <= max.y && from.y >= max.y - 0.5f && max.y > top)
                    top = max.y;
            }
            if (top > float.NegativeInfinity)
            {
                to.y = top;
                if (velocity.y < 0f) velocity.y = 0f;
                IsResting = true;
            }
            transform.position = to;
        }
    }
}
