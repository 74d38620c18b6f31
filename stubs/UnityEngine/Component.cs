// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform (the hierarchy part).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }
        public Component GetComponent(System.Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(System.Collections.Generic.List<T> results) { results.AddRange(owner.GetComponentsInChildren<T>()); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;

        internal bool enabledSelfQuietly { set { enabledSelf = value; } }

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                Runtime.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledSelf && !destroyed && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }

        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale); } }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : Quaternion.Multiply(parentTransform.rotation, localRotation); }
            set { localRotation = parentTransform == null ? value : Quaternion.Multiply(Quaternion.Inverse(parentTransform.rotation), value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        internal Vector3 TransformPoint(Vector3 point) { return position + TransformVector(point); }

        /// <summary>
        /// Scale is applied per axis from lossyScale and then rotated, which matches Unity's
        /// matrix-based TransformVector only when scales are uniform or no rotation lies beneath a
        /// non-uniform scale.
        /// </summary>
        public Vector3 TransformVector(Vector3 vector) { return rotation * Scale(lossyScale, vector); }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition) { forward = worldPosition - position; }

        public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4(TransformVector(Vector3.right), TransformVector(Vector3.up), TransformVector(Vector3.forward), position); } }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform == newParent) return;
            bool wasActive = owner.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                owner.sceneHandle = newParent.gameObject.sceneHandle;
            }
            // Only world position and rotation are kept; Unity also adjusts localScale so the
            // world scale stays, which this stub does not.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (wasActive != owner.activeInHierarchy) Runtime.ActivationChanged(owner, !wasActive);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(System.Math.Min(index, parentTransform.children.Count), this);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Enumerates a copy of the children, so reparenting or removing children inside a foreach
        /// still visits every original child; Unity's enumerator reads children live by index and
        /// can skip them.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
