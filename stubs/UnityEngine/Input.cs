// Stand-in for Unity's Input: the host presses and releases keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();

        /// <summary>Takes the host's input for the frame that starts.</summary>
        internal static void NextFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(heldThisFrame);
            heldThisFrame.Clear();
            heldThisFrame.UnionWith(held);
        }

        public static bool GetKeyUp(KeyCode key) { return heldLastFrame.Contains(key) && !heldThisFrame.Contains(key); }
    }
}
