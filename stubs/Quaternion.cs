// Stand-in for UnityEngine's Quaternion: Unity's conventions (left-handed, Euler z then x then y) over System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Quaternion
    {
        const float Deg = MathF.PI / 180f;
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        N.Quaternion Num => new N.Quaternion(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
        internal static Quaternion Normalize(Quaternion q) => From(N.Quaternion.Normalize(q.Num));

        // the rotation Y * X * Z: roll about z first, then pitch about x, then yaw about y
        public static Quaternion Euler(float x, float y, float z) => From(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(new N.Vector3(axis.x, axis.y, axis.z)), angle * Deg));
        public static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Num));
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => From(N.Quaternion.Lerp(a.Num, b.Num, Mathf.Clamp01(t)));
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives identity silently; Unity also returns identity but logs that
            // the viewing vector is zero.
            if (forward.sqrMagnitude < 1e-12f) return identity;
            Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-10f)
            {
                Vector3 a = MathF.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward;
                r = a - f * Vector3.Dot(a, f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return From(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.x, r.y, r.z, 0f, u.x, u.y, u.z, 0f, f.x, f.y, f.z, 0f, 0f, 0f, 0f, 1f)));
        }

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                Vector3 f = q * Vector3.forward, r = q * Vector3.right, u = q * Vector3.up;
                float flat = MathF.Sqrt(f.x * f.x + f.z * f.z), ex = MathF.Atan2(-f.y, flat), ey, ez = 0f;
                if (flat > 1e-6f) { ey = MathF.Atan2(f.x, f.z); ez = MathF.Atan2(r.y, u.y); }
                else ey = MathF.Atan2(-r.z, r.x);
                return new Vector3(Wrap(ex / Deg), Wrap(ey / Deg), Wrap(ez / Deg));
            }
            set => this = Euler(value);
        }

        static float Wrap(float a)
        {
            a %= 360f;
            if (a < 0f) a += 360f;
            return a >= 360f ? a - 360f : a + 0f;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Num * b.Num);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.Num);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }
}
