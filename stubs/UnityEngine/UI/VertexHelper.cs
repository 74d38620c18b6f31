// Stand-in for Unity UI's VertexHelper: nothing is drawn, so the vertices and triangles a graphic
// adds are not kept.
namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { }

        public void AddTriangle(int idx0, int idx1, int idx2) { }
    }
}
