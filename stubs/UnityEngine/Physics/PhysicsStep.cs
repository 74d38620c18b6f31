// Part of the stand-in for Unity's physics: the step after FixedUpdate (the bodies move, then the
// trigger messages are sent).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class Runtime
    {
        struct WorldCollider
        {
            internal Collider collider;
            internal Rigidbody rigidbody;
            internal Vector3 center, extents;
            internal bool sphere;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter on the first step two colliders overlap,
        /// OnTriggerStay on each later one and OnTriggerExit when they stop, or when one is disabled,
        /// destroyed or its object deactivated. As in Unity a pair counts only if one of them is a
        /// trigger and one has a Rigidbody, and colliders of the same Rigidbody make no pair. No step
        /// runs while time is paused (timeScale 0), as Unity runs no physics then.
        /// </summary>
        internal static void PhysicsStep()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            foreach (Rigidbody body in FindAll(typeof(Rigidbody), false)) body.Step(dt);

            var colliders = new List<WorldCollider>();
            foreach (Collider c in FindAll(typeof(Collider), false))
            {
                var w = new WorldCollider { collider = c, rigidbody = c.attachedRigidbody };
                if (c.enabled && c.Shape(out w.center, out w.extents, out w.sphere)) colliders.Add(w);
            }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
                    if ((object)a.rigidbody == null && (object)b.rigidbody == null) continue;
                    if ((object)a.rigidbody == (object)b.rigidbody) continue;
                    var pair = Physics.Pair(a.collider, b.collider);
                    if (!Physics.ignored.Contains(pair) && Overlap(a, b)) now.Add(pair);
                }
            }
            var previous = touching;
            touching = now;
            foreach (var pair in previous)
            {
                if (!now.Contains(pair)) SendTrigger(pair, "OnTriggerExit");
            }
            foreach (var pair in now) SendTrigger(pair, previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static bool Overlap(WorldCollider a, WorldCollider b)
        {
            if (a.sphere && b.sphere)
            {
                float r = a.extents.x + b.extents.x;
                return (a.center - b.center).sqrMagnitude <= r * r;
            }
            if (a.sphere || b.sphere)
            {
                var s = a.sphere ? a : b;
                var box = a.sphere ? b : a;
                Vector3 min = box.center - box.extents, max = box.center + box.extents;
                var closest = new Vector3(Math.Max(min.x, Math.Min(max.x, s.center.x)),
                    Math.Max(min.y, Math.Min(max.y, s.center.y)), Math.Max(min.z, Math.Min(max.z, s.center.z)));
                return (s.center - closest).sqrMagnitude <= s.extents.x * s.extents.x;
            }
            return Math.Abs(a.center.x - b.center.x) <= a.extents.x + b.extents.x
                && Math.Abs(a.center.y - b.center.y) <= a.extents.y + b.extents.y
                && Math.Abs(a.center.z - b.center.z) <= a.extents.z + b.extents.z;
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            SendTrigger(pair.Item1, pair.Item2, message);
            SendTrigger(pair.Item2, pair.Item1, message);
        }

        // As in Unity: to the collider's object and to its Rigidbody's object when that is another.
        static void SendTrigger(Collider self, Collider other, string message)
        {
            SendTrigger(self.gameObject, other, message);
            var body = self.attachedRigidbody;
            if ((object)body != null && (object)body.gameObject != (object)self.gameObject) SendTrigger(body.gameObject, other, message);
        }

        static void SendTrigger(GameObject go, Collider other, string message)
        {
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && mb.isActiveAndEnabled) Call(mb, message, other);
            }
        }
    }
}
