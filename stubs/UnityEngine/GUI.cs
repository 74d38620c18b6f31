// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, TextAnchor): OnGUI runs once a frame
// after LateUpdate, and the labels it draws in that frame are kept as text (EngineHost.GuiLabels);
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            alignment = other.alignment;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }
}
