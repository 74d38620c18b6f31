// Part of the stand-in for Unity's physics: the colliders, each a sphere or an axis-aligned box in
// world space, from its transform (position, rotation, lossy scale).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent, as in Unity.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world shape: a sphere (extents all equal its radius) or an axis-aligned box; false when it has none.</summary>
        internal virtual bool Shape(out Vector3 center, out Vector3 extents, out bool sphere)
        {
            center = extents = Vector3.zero;
            sphere = false;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool Shape(out Vector3 center, out Vector3 extents, out bool sphere)
        {
            var scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            center = transform.position;
            extents = new Vector3(r, r, r);
            sphere = true;
            return true;
        }
    }

    /// <summary>A rotated box counts as the axis-aligned box that holds it (Unity's bounds).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Shape(out Vector3 worldCenter, out Vector3 extents, out bool sphere)
        {
            var t = transform;
            var ax = t.TransformVector(new Vector3(size.x * 0.5f, 0f, 0f));
            var ay = t.TransformVector(new Vector3(0f, size.y * 0.5f, 0f));
            var az = t.TransformVector(new Vector3(0f, 0f, size.z * 0.5f));
            worldCenter = t.TransformPoint(center);
            extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            sphere = false;
            return true;
        }
    }

    /// <summary>The game gives it only an empty mesh, so it has no shape: it touches and stops nothing.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    /// <summary>The game has no 2D colliders; the type is what a 2D ray hit names.</summary>
    public class Collider2D : Behaviour
    {
    }
}
