// Part of the stand-in for Unity's physics: rays and sphere casts against the colliders, ignored
// collider pairs, layer masks, and the 2D ray (the game has no 2D colliders, so it hits nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        internal static (Collider, Collider) Pair(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        /// <summary>The pair no longer sends trigger messages to each other.</summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { ignored.Add(Pair(collider1, collider2)); }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        /// <summary>The nearest hit; a ray that starts inside a collider does not hit it, as in Unity.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(ray.origin, ray.direction, 0f, false, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        /// <summary>
        /// Hits nearest first, as many as results holds. A collider the sphere overlaps at the start is
        /// hit at distance 0 with the normal against the direction, as in Unity.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = Cast(origin, direction, radius, true, maxDistance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        // The ray, or the sphere swept along it, against each enabled collider on an active object in
        // the mask (triggers too, Unity's default); a sphere cast meets a box where its center meets
        // the box grown by the radius.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, bool sweep, float maxDistance, int layerMask)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Runtime.FindAll(typeof(Collider), false))
            {
                Vector3 center, extents, normal;
                bool sphere;
                float distance;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Shape(out center, out extents, out sphere)) continue;
                extents += new Vector3(radius, radius, radius);
                if (!Enter(origin, dir, center, extents, sphere, sweep, out distance, out normal) || distance > maxDistance) continue;
                hits.Add(new RaycastHit { distance = distance, normal = normal });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

        // Where the ray o + d t (t >= 0) enters the sphere or box; one that starts inside counts only
        // for a sweep, at t = 0 with the normal -d.
        static bool Enter(Vector3 o, Vector3 d, Vector3 c, Vector3 e, bool sphere, bool sweep, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = -d;
            if (sphere)
            {
                var m = o - c;
                float b = Vector3.Dot(m, d), k = Vector3.Dot(m, m) - e.x * e.x;
                if (k <= 0f) return sweep;
                float disc = b * b - k;
                if (b > 0f || disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                normal = (o + d * t - c).normalized;
                return true;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), lo = Axis(c, i) - Axis(e, i), hi = Axis(c, i) + Axis(e, i);
                if (di == 0f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Math.Min(far, t2);
            }
            if (near > far || far < 0f) return false;
            if (near <= 0f) return sweep;
            t = near;
            float side = Axis(d, axis) > 0f ? -1f : 1f;
            normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            return true;
        }
    }

    public static class Physics2D
    {
        /// <summary>The game has no 2D colliders, so the ray hits nothing: the hit's collider is null.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return default(RaycastHit2D); }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 normal;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float fraction;
    }

    public struct LayerMask
    {
        // The layer names of the project's settings: Unity's built-in layers and the game's "Wall",
        // which the game's settings (not here) place; 8 is the first user layer.
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Wall", 8 },
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        /// <summary>Names that no layer has are left out, as in Unity.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer;
                if (layers.TryGetValue(name, out layer)) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
