// The members the host program needs that Unity has no public form of: register scene builders,
// set the data folders, load the first scene, run frames, quit and start again.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Every error and exception logged since the last Start.</summary>
        public static IReadOnlyList<string> Errors { get { return Debug.errors; } }

        public static bool HasQuit { get; private set; }

        public static string PersistentDataPath
        {
            get { return Application.persistentDataFolder; }
            set { Application.persistentDataFolder = value; PlayerPrefs.Unload(); }
        }

        public static string ResourcesRoot
        {
            get { return Resources.root; }
            set { Resources.root = value; }
        }

        public static void RegisterScene(string name, Action builder) { Runtime.sceneBuilders[name] = builder; }

        /// <summary>Makes a prefab: a GameObject outside every scene, for scene fields and Instantiate.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build) { return Runtime.BuildAsset(name, build); }

        /// <summary>Lets Resources.Load&lt;GameObject&gt;(path) find a prefab, built on first load.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build) { Resources.prefabBuilders[path] = build; }

        public static bool IsLoaded(string sceneName)
        {
            foreach (var scene in Runtime.loadedScenes)
            {
                if (scene.Value == sceneName) return true;
            }
            return false;
        }

        /// <summary>Holds a key down from the next frame on, until released.</summary>
        public static void PressKey(KeyCode key) { Input.held.Add(key); }

        public static void ReleaseKey(KeyCode key) { Input.held.Remove(key); }

        /// <summary>The labels that OnGUI drew in the last frame.</summary>
        public static IReadOnlyList<string> GuiLabels { get { return GUI.labels; } }

        /// <summary>The fingers on the screen from the next frame on, until set again.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.currentTouches.Clear();
            Input.currentTouches.AddRange(touches);
        }

        /// <summary>A pointer pressed on a UI object: its pointer handlers get the event at once.</summary>
        public static void PointerDown(GameObject target, Vector2 position, int pointerId = 0)
        {
            dragged.Remove((target, pointerId));
            foreach (var handler in target.GetComponents<EventSystems.IPointerDownHandler>()) handler.OnPointerDown(Pointer(position, pointerId));
        }

        /// <summary>
        /// A pointer pressed at a screen point, as the event system sends it: to the pointer-down
        /// handler on the top UI object that the raycasters hit, or above it; that object is returned
        /// (null when nothing takes the press or the event system is off).
        /// </summary>
        public static GameObject PointerDownAt(Vector2 position, int pointerId = 0)
        {
            var eventSystem = Object.FindObjectOfType<EventSystems.EventSystem>();
            if (eventSystem == null || !eventSystem.enabled) return null;
            var hits = new List<EventSystems.RaycastResult>();
            eventSystem.RaycastAll(Pointer(position, pointerId), hits);
            if (hits.Count == 0) return null;
            for (var t = hits[0].gameObject.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<EventSystems.IPointerDownHandler>() == null) continue;
                PointerDown(t.gameObject, position, pointerId);
                return t.gameObject;
            }
            return null;
        }

        public static void Drag(GameObject target, Vector2 position, int pointerId = 0)
        {
            dragged.Add((target, pointerId));
            foreach (var handler in target.GetComponents<EventSystems.IDragHandler>()) handler.OnDrag(Pointer(position, pointerId));
        }

        /// <summary>The release, then the end of the drag if the pointer dragged since its press.</summary>
        public static void PointerUp(GameObject target, Vector2 position, int pointerId = 0)
        {
            foreach (var handler in target.GetComponents<EventSystems.IPointerUpHandler>()) handler.OnPointerUp(Pointer(position, pointerId));
            if (!dragged.Remove((target, pointerId))) return;
            foreach (var handler in target.GetComponents<EventSystems.IEndDragHandler>()) handler.OnEndDrag(Pointer(position, pointerId));
        }

        static readonly HashSet<(GameObject, int)> dragged = new HashSet<(GameObject, int)>();

        static EventSystems.PointerEventData Pointer(Vector2 position, int pointerId)
        {
            return new EventSystems.PointerEventData { position = position, pointerId = pointerId };
        }

        public static void SetRandomSeed(int seed) { Random.generator = new System.Random(seed); }

        /// <summary>Loads the first scene at once, as the player does at launch.</summary>
        public static void Start(string sceneName)
        {
            HasQuit = false;
            Debug.errors.Clear();
            Runtime.LoadNow(sceneName, false);
        }

        public static void RunFrame() { Runtime.Frame(FrameTime); }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end) RunFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it never did within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Quits as Application.Quit does: OnApplicationQuit, then every object destroyed.</summary>
        public static void Quit()
        {
            if (!HasQuit) Runtime.Quit();
        }

        internal static void OnQuit() { HasQuit = true; }
    }
}
