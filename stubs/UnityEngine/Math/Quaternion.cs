// Stand-in for Unity's Quaternion (UnityEngine math), computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        const float Deg2Rad = MathF.PI / 180f;
        const float Rad2Deg = 180f / MathF.PI;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Angles in degrees, applied as Unity does: z first, then x, then y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Deg2Rad * 0.5f, hy = y * Deg2Rad * 0.5f, hz = z * Deg2Rad * 0.5f;
            Quaternion qx = new Quaternion(MathF.Sin(hx), 0f, 0f, MathF.Cos(hx));
            Quaternion qy = new Quaternion(0f, MathF.Sin(hy), 0f, MathF.Cos(hy));
            Quaternion qz = new Quaternion(0f, 0f, MathF.Sin(hz), MathF.Cos(hz));
            return Multiply(Multiply(qy, qx), qz);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // The inverse of Euler: degrees in [0, 360) for the same Z-X-Y order.
        public Vector3 eulerAngles
        {
            get
            {
                float n = x * x + y * y + z * z + w * w;
                float s = n > 0f ? 2f / n : 0f;
                // Rotation matrix entries needed (row, column).
                float m00 = 1f - s * (y * y + z * z);
                float m02 = s * (x * z + w * y);
                float m10 = s * (x * y + w * z);
                float m11 = 1f - s * (x * x + z * z);
                float m12 = s * (y * z - w * x);
                float m20 = s * (x * z - w * y);
                float m22 = 1f - s * (x * x + y * y);
                float sinX = -m12;
                float ex, ey, ez;
                if (sinX >= 0.99999f || sinX <= -0.99999f)
                {
                    // Gimbal lock: x is +-90 degrees, the y and z turns share one axis; put it all in y.
                    ex = sinX > 0f ? MathF.PI * 0.5f : -MathF.PI * 0.5f;
                    ey = MathF.Atan2(-m20, m00);
                    ez = 0f;
                }
                else
                {
                    ex = MathF.Asin(sinX);
                    ey = MathF.Atan2(m02, m22);
                    ez = MathF.Atan2(m10, m11);
                }
                return new Vector3(Wrap(ex * Rad2Deg), Wrap(ey * Rad2Deg), Wrap(ez * Rad2Deg));
            }
        }

        static float Wrap(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0f) degrees += 360f;
            return degrees >= 360f ? 0f : degrees;
        }

        // Component-wise interpolation along the shorter way, normalized; t is clamped to [0, 1].
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            Quaternion r = new Quaternion(
                a.x + (sign * b.x - a.x) * t,
                a.y + (sign * b.y - a.y) * t,
                a.z + (sign * b.z - a.z) * t,
                a.w + (sign * b.w - a.w) * t);
            float mag = MathF.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            if (mag < float.Epsilon)
                return identity;
            return new Quaternion(r.x / mag, r.y / mag, r.z / mag, r.w / mag);
        }

        /// <summary>
        /// Hamilton product, a then b. Unity offers this as a public * operator on two quaternions,
        /// which this stub does not define, so only code in this assembly can combine rotations.
        /// </summary>
        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>
        /// Turns forward into pitch and yaw with roll left at zero. Unlike Unity's LookRotation,
        /// there is no up argument.
        /// </summary>
        internal static Quaternion LookRotation(Vector3 forward)
        {
            var d = forward.normalized;
            float pitch = (float)Math.Asin(Math.Clamp(-d.y, -1f, 1f)) * Rad2Deg;
            float yaw = (float)Math.Atan2(d.x, d.z) * Rad2Deg;
            return Euler(pitch, yaw, 0f);
        }

        internal static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            var a = from.normalized;
            var b = to.normalized;
            var axis = Vector3.Cross(a, b);
            float w = 1f + Vector3.Dot(a, b);
            if (w < 1e-6f)
            {
                axis = Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            float n = (float)Math.Sqrt(axis.sqrMagnitude + w * w);
            return new Quaternion(axis.x / n, axis.y / n, axis.z / n, w / n);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        // Rotates the point by the rotation.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + w * t + (q.xyz x t), with t = 2 * (q.xyz x v).
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        /// <summary>
        /// Exact, as in Unity. Unity also has an approximate == operator for quaternions, which
        /// this stub does not define.
        /// </summary>
        public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
