// Stand-in for Unity's player loop: the message calls (Awake, OnEnable, Start, Update, LateUpdate,
// FixedUpdate, OnDisable, OnDestroy), coroutines, destruction at the end of the frame and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Runtime
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<KeyValuePair<int, string>> loadedScenes = new List<KeyValuePair<int, string>>();
        static readonly Queue<Action> posted = new Queue<Action>();
        static bool loading;
        static int nextSceneHandle = 1;

        internal static int ActiveSceneHandle;

        #region Objects
        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }
        #endregion

        #region Messages
        /// <summary>The message method of that name taking that many arguments, on the type or a base below MonoBehaviour.</summary>
        static MethodInfo FindMessage(Type type, string message, int argumentCount)
        {
            var key = (type, message, argumentCount);
            MethodInfo method;
            if (messageCache.TryGetValue(key, out method)) return method;
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && m.GetParameters().Length == argumentCount) method = m;
                }
            }
            return messageCache[key] = method;
        }

        internal static object Call(MonoBehaviour mb, string message, params object[] arguments)
        {
            var method = FindMessage(mb.GetType(), message, arguments.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(mb, arguments);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.isActiveAndEnabled) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.enableCalled) return;
            mb.enableCalled = true;
            Call(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.gameObject.isAsset) return;
            if (loading) pendingAwake.Add(mb);
            else if (c.gameObject.activeInHierarchy) Awake(mb);
        }

        static void Subtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var child in t.children.ToArray()) Subtree(child, list);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            var list = new List<GameObject>();
            Subtree(go.transform, list);
            foreach (var node in list)
            {
                if (node.activeInHierarchy != nowActive) continue;
                foreach (var c in node.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    if (!nowActive)
                    {
                        Disable(mb);
                        StopCoroutines(mb, r => true);
                    }
                    else if (loading && !mb.awoken) continue;
                    else if (!mb.awoken) Awake(mb);
                    else if (mb.enabled) Enable(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Enable(mb);
            else Disable(mb);
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && mb.isActiveAndEnabled) list.Add(mb);
                }
            }
            return list;
        }

        static void RunStarts()
        {
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                var routine = Call(mb, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine);
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
            }
        }

        internal static void Quit()
        {
            foreach (var mb in ActiveBehaviours()) Call(mb, "OnApplicationQuit");
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            }
            coroutines.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            loadedScenes.Clear();
            posted.Clear();
            EngineHost.OnQuit();
        }
        #endregion

        #region Frame
        /// <summary>Runs an action at the start of the next frame, as messages from outside arrive.</summary>
        internal static void Post(Action action) { posted.Enqueue(action); }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            while (posted.Count > 0) posted.Dequeue()();
            RunStarts();
            // FixedUpdate is sent once a frame here, followed by one physics step; Unity sends it
            // zero or more times a frame, on its fixed timestep.
            Broadcast("FixedUpdate");
            PhysicsStep();
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            GUI.labels.Clear();
            // OnGUI is sent once a frame here; Unity sends it once for each GUI event, so at least
            // a layout and a repaint pass every frame.
            Broadcast("OnGUI");
            ProcessSceneLoads();
            RunCoroutines(true);
            ProcessDestroys();
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogErrorFormat("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name);
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner == (object)owner && match(c)) Finish(c);
            }
        }

        static void Finish(Coroutine c)
        {
            c.finished = true;
            coroutines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            while (!c.finished)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                var current = top.Current;
                var nested = current as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                var seconds = current as WaitForSeconds;
                var realtime = current as WaitForSecondsRealtime;
                if (seconds != null) c.resumeTime = Time.time + seconds.seconds;
                if (realtime != null) c.resumeTime = Time.realtimeSinceStartup + realtime.seconds;
                c.yieldFrame = Time.frameCount;
                c.waitingOn = current;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeTime;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.resumeTime;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).finished;
            return Time.frameCount > c.yieldFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.finished) continue;
                if (c.owner.destroyed)
                {
                    Finish(c);
                    continue;
                }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }
        #endregion

        #region Destruction
        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            foreach (var item in destroyQueue.ToArray())
            {
                if (item.Value > Time.time) continue;
                destroyQueue.Remove(item);
                if (item.Key) DestroyNow(item.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go == null)
            {
                DestroyComponent((Component)obj);
                return;
            }
            var list = new List<GameObject>();
            Subtree(go.transform, list);
            foreach (var node in list)
            {
                foreach (var c in node.components.ToArray()) DestroyComponent(c);
                node.destroyed = true;
                objects.Remove(node);
            }
            go.transform.SetParent(null);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                StopCoroutines(mb, r => true);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }
        #endregion

        #region Scenes
        internal static AsyncOperation QueueSceneLoad(string name, bool additive, bool async)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogErrorFormat("Scene '{0}' couldn't be loaded because it has not been added to the build settings", name);
                return null;
            }
            var op = new AsyncOperation { sceneName = name, additive = additive, sceneProgress = async ? 0f : 0.9f };
            sceneLoads.Add(op);
            return op;
        }

        static void ProcessSceneLoads()
        {
            foreach (var op in sceneLoads.ToArray())
            {
                if (op.sceneProgress < 0.9f)
                {
                    op.sceneProgress = Math.Min(0.9f, op.sceneProgress + 0.3f);
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                sceneLoads.Remove(op);
                LoadNow(op.sceneName, op.additive);
                op.done = true;
            }
        }

        internal static void LoadNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var go in objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                }
                loadedScenes.Clear();
            }
            int handle = nextSceneHandle++;
            loadedScenes.Add(new KeyValuePair<int, string>(handle, name));
            int previous = ActiveSceneHandle;
            ActiveSceneHandle = handle;
            loading = true;
            try
            {
                sceneBuilders[name]();
            }
            finally
            {
                loading = false;
                if (additive) ActiveSceneHandle = previous;
            }
            var awake = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var mb in awake)
            {
                if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Awake(mb);
            }
        }
        #endregion
    }
}
