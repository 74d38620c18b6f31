/*
 * A UI Graphic that produces no vertices and ignores dirty marks, so it renders nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
