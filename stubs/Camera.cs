// Stand-in for Unity's Camera: a perspective projection at 16:9 for WorldToViewportPoint.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Unity takes the width from the camera's own aspect instead.
            float h = MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f) * p.z, w = h * 16f / 9f;
            return new Vector3(0.5f + 0.5f * p.x / w, 0.5f + 0.5f * p.y / h, p.z);
        }
    }
}
