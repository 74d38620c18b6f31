// Stand-in for Unity UI's Graphic, Image and Text: they keep what the game sets;
// nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Its place in its canvas's drawing order (later is on top); -1 when no canvas draws it.</summary>
        public int depth
        {
            get
            {
                var canvas = GetComponentInParent<Canvas>();
                return canvas == null ? -1 : GraphicRegistry.GetGraphicsForCanvas(canvas).IndexOf(this);
            }
        }

        /// <summary>Unity asks the raycast filters above the graphic; the game has none, so an active graphic is hit.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }

        // Nothing is drawn, so no mesh is marked for rebuilding or built.
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        /// <summary>Would size the image to its sprite; a blank placeholder has no size.</summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text;
    }
}
