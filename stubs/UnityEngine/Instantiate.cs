// Stand-in for Unity's Object.Instantiate and prefab assets: a prefab is a GameObject outside every
// scene; Instantiate copies it, with the serialized fields of each component, as Unity's
// serialization does, and references into the copied hierarchy pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Instantiate(original);
            var t = ((clone as GameObject) ?? ((Component)(Object)clone).gameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Runtime.CloneHierarchy(go, null, map);
            Runtime.CopyFields(map);
            Runtime.AwakeClone(clone);
            return (T)map[original];
        }
    }

    internal static partial class Runtime
    {
        internal static bool buildingAsset;

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActiveQuietly(source.activeSelf);
            var t = clone.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneHierarchy(child.gameObject, t, map);
            return clone;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                var behaviour = pair.Key as Behaviour;
                if (behaviour != null) ((Behaviour)pair.Value).enabledSelfQuietly = behaviour.enabled;
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (Serialized(f)) f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map));
                    }
                }
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null here. Unity's serializer instead gives the clone a new
            // instance for a null field of a serializable class.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            var obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            var type = value.GetType();
            // Unity skips a field of a non-serializable class, so the clone keeps its initializer
            // value; here that field becomes null.
            if (!type.IsValueType && !type.IsSerializable) return null;
            var result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (Serialized(f)) f.SetValue(result, Copy(f.GetValue(value), map));
            }
            return result;
        }

        internal static void AwakeClone(GameObject clone)
        {
            var list = new List<GameObject>();
            Subtree(clone.transform, list);
            foreach (var node in list)
            {
                foreach (var c in node.components.ToArray()) ComponentAdded(c);
            }
        }

        internal static GameObject BuildAsset(string name, Action<GameObject> build)
        {
            buildingAsset = true;
            try
            {
                var go = new GameObject(name);
                build(go);
                return go;
            }
            finally
            {
                buildingAsset = false;
            }
        }
    }
}
