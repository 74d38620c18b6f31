// Stand-in for Unity's Vector3 (UnityEngine math), computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3 : IEquatable<Vector3>
    {
        const float kEpsilon = 1e-5f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { return Normalize(this); } }

        // Scales this vector to length 1; a vector too small to normalize becomes zero.
        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 value)
        {
            float mag = value.magnitude;
            return mag > kEpsilon ? value * (1f / mag) : zero;
        }

        public static float Dot(Vector3 lhs, Vector3 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z; }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static float SqrMagnitude(Vector3 vector) { return vector.sqrMagnitude; }

        // t is clamped to [0, 1].
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        // Moves current toward target by at most maxDistanceDelta, never overshooting.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 delta = target - current;
            float dist = delta.magnitude;
            if (dist <= maxDistanceDelta || dist == 0f)
                return target;
            return current + delta * (maxDistanceDelta / dist);
        }

        // Removes from vector its component along planeNormal (which need not be unit length).
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
        {
            float sqrMag = Dot(planeNormal, planeNormal);
            if (sqrMag < float.Epsilon)
                return vector;
            return vector - planeNormal * (Dot(vector, planeNormal) / sqrMag);
        }

        // Spherical interpolation: the direction turns by angle * t and the length goes linearly
        // from |a| to |b|. t is clamped to [0, 1].
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            float magA = a.magnitude;
            float magB = b.magnitude;
            if (magA < kEpsilon || magB < kEpsilon)
                return Lerp(a, b, t);
            Vector3 dirA = a * (1f / magA);
            Vector3 dirB = b * (1f / magB);
            float length = magA + (magB - magA) * t;
            float dot = Dot(dirA, dirB);
            dot = dot < -1f ? -1f : (dot > 1f ? 1f : dot);
            if (dot > 0.9995f)
                return Normalize(Lerp(dirA, dirB, t)) * length;
            Vector3 axis;
            if (dot < -0.9995f)
            {
                // Opposite directions: turn around any axis perpendicular to a.
                axis = Cross(dirA, MathF.Abs(dirA.x) < 0.9f ? right : up);
                axis = Normalize(axis);
            }
            else
            {
                axis = Normalize(Cross(dirA, dirB));
            }
            float angle = MathF.Acos(dot) * t;
            // Rodrigues' rotation of dirA about axis (axis is perpendicular to dirA).
            Vector3 dir = dirA * MathF.Cos(angle) + Cross(axis, dirA) * MathF.Sin(angle);
            return dir * length;
        }

        /// <summary>
        /// Unity's Vector3.Cross is public, but here it is internal, so game code outside this
        /// assembly cannot call it.
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        // Approximate, like Unity: true when the vectors are closer than 1e-5.
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < kEpsilon * kEpsilon; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

        public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
        public override bool Equals(object other) { return other is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}
