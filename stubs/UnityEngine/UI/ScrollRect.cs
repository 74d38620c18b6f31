// Stand-in for Unity UI's ScrollRect, scrolling sideways: a drag moves the content by the pointer's
// travel since the press, and once a frame in which the content moved, onValueChanged gets its
// normalized position (0 at the content's left end, 1 at its right end).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        Vector2 pressPosition;
        float pressContentX;
        Vector2 previousPosition;

        public void OnPointerDown(PointerEventData eventData)
        {
            pressPosition = eventData.position;
            pressContentX = content.anchoredPosition.x;
        }

        public void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition = new Vector2(pressContentX + eventData.position.x - pressPosition.x, content.anchoredPosition.y);
        }

        void LateUpdate()
        {
            var position = content.anchoredPosition;
            if (position == previousPosition) return;
            previousPosition = position;
            var view = viewport != null ? viewport : transform as RectTransform;
            float range = content.rect.width - view.rect.width;
            onValueChanged.Invoke(new Vector2(range > 0f ? Math.Clamp(-position.x / range, 0f, 1f) : 0f, 0f));
        }
    }
}
