// Stand-in for Unity UI's raycasting: the raycaster base, its hits, and the registry of the
// graphics each canvas draws (its active graphics in hierarchy order, those under a nested canvas
// left to that canvas).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority { get { return int.MinValue; } }

        public virtual int renderOrderPriority { get { return int.MinValue; } }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector2 screenPosition;
    }
}

namespace UnityEngine.UI
{
    public static class GraphicRegistry
    {
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            var graphics = new List<Graphic>();
            foreach (var graphic in canvas.GetComponentsInChildren<Graphic>())
            {
                if (graphic.isActiveAndEnabled && graphic.GetComponentInParent<Canvas>() == canvas) graphics.Add(graphic);
            }
            return graphics;
        }
    }
}
