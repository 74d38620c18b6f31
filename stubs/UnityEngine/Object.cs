// Stand-in for Unity's Object: name, instance id, equal to null once destroyed, and the static
// find / destroy / keep-on-load calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextInstanceID = 1;
        readonly int instanceID = nextInstanceID++;
        internal bool destroyed;
        string objectName;

        /// <summary>
        /// A destroyed object still gives its name here, where Unity throws.
        /// </summary>
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceID; }

        public override int GetHashCode() { return instanceID; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

        /// <summary>
        /// Uses the short type name, so an object named Cube prints as "Cube (GameObject)", where
        /// Unity prints the type with its namespace.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return IsAlive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj)) Runtime.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj)) Runtime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Runtime.FindAll(type, false)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Runtime.FindAll(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }

    /// <summary>A data asset; it lives outside every scene.</summary>
    public class ScriptableObject : Object
    {
    }
}
