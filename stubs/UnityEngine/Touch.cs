// Stand-in for Unity's touches and virtual axes and buttons: the host sets the touches between
// frames; there is no keyboard or gamepad, so every axis reads 0 and no button is held.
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

        public static Touch[] touches { get { return currentTouches.ToArray(); } }

        public static int touchCount { get { return currentTouches.Count; } }

        public static float GetAxisRaw(string axisName) { return 0f; }

        public static bool GetButton(string buttonName) { return false; }

        public static bool GetButtonDown(string buttonName) { return false; }

        public static bool GetButtonUp(string buttonName) { return false; }
    }
}
