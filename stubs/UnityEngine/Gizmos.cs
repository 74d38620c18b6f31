// Stand-in for Unity's Gizmos (editor drawing): it keeps the colour and draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
