// Stand-in for Unity's touches and virtual axes and buttons: the host sets them between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static partial class Input
    {
        internal static readonly List<Touch> currentTouches = new List<Touch>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttonsLastFrame = new HashSet<string>();
        static readonly HashSet<string> buttonsThisFrame = new HashSet<string>();

        public static Touch[] touches { get { return currentTouches.ToArray(); } }

        public static int touchCount { get { return currentTouches.Count; } }

        public static float GetAxisRaw(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName) { return buttonsThisFrame.Contains(buttonName); }

        public static bool GetButtonDown(string buttonName) { return buttonsThisFrame.Contains(buttonName) && !buttonsLastFrame.Contains(buttonName); }

        public static bool GetButtonUp(string buttonName) { return !buttonsThisFrame.Contains(buttonName) && buttonsLastFrame.Contains(buttonName); }

        static void NextButtons()
        {
            buttonsLastFrame.Clear();
            buttonsLastFrame.UnionWith(buttonsThisFrame);
            buttonsThisFrame.Clear();
            foreach (var axis in axes) if (axis.Value != 0f) buttonsThisFrame.Add(axis.Key);
        }
    }
}
