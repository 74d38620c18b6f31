// Stand-in for the UI extension library's scroll snap (UnityEngine.UI.Extensions: ScrollSnapBase,
// HorizontalScrollSnap, IScrollSnapItem). The children of its ScrollRect's content are pages, one
// viewport width apart; the current page is the one at the content's place. A page chosen (or the
// nearest one when a drag ends) is scrolled to over a few frames, telling each page passed and
// then the page where it stops.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public interface IScrollSnapItem
    {
        RectTransform Content { get; }
        void NormalState();
        void SelectedState();
    }

    public class ScrollSnapBase : MonoBehaviour
    {
        /// <summary>Share of the way left to the page that each second of scrolling covers, as a rate.</summary>
        const float transitionSpeed = 10f;

        public ScrollRect _scroll_rect;
        public int StartingScreen;
        public UnityEvent<int> OnSelectionPageChangedEvent = new UnityEvent<int>();
        public UnityEvent<int> OnSelectionChangeEndEvent = new UnityEvent<int>();
        public List<IScrollSnapItem> ChildScrollSnapItems = new List<IScrollSnapItem>();

        protected float pageWidth;
        int shownPage = -1;
        int targetPage = -1;

        public int CurrentPage
        {
            get
            {
                int last = Math.Max(ChildScrollSnapItems.Count - 1, 0);
                return Math.Clamp((int)Math.Round(-_scroll_rect.content.anchoredPosition.x / pageWidth), 0, last);
            }
        }

        void Awake()
        {
            _scroll_rect = GetComponent<ScrollRect>();
            Layout();
        }

        void Start()
        {
            MoveContent(-Math.Clamp(StartingScreen, 0, Math.Max(ChildScrollSnapItems.Count - 1, 0)) * pageWidth);
        }

        public void GoToScreen(int screenIndex)
        {
            targetPage = Math.Clamp(screenIndex, 0, Math.Max(ChildScrollSnapItems.Count - 1, 0));
        }

        void Update()
        {
            if (targetPage >= 0)
            {
                float x = _scroll_rect.content.anchoredPosition.x, target = -targetPage * pageWidth;
                x = Mathf.Lerp(x, target, transitionSpeed * Time.unscaledDeltaTime);
                MoveContent(Math.Abs(target - x) < 1f ? target : x);
            }

            int page = CurrentPage;
            if (page != shownPage)
            {
                shownPage = page;
                for (int i = 0; i < ChildScrollSnapItems.Count; i++)
                {
                    if (i == page) ChildScrollSnapItems[i].SelectedState();
                    else ChildScrollSnapItems[i].NormalState();
                }
                OnSelectionPageChangedEvent.Invoke(page);
            }

            if (targetPage >= 0 && _scroll_rect.content.anchoredPosition.x == -targetPage * pageWidth)
            {
                targetPage = -1;
                OnSelectionChangeEndEvent.Invoke(page);
            }
        }

        /// <summary>Places the pages side by side from the content's left end and sizes the content to hold them.</summary>
        protected void Layout()
        {
            var view = _scroll_rect.viewport != null ? _scroll_rect.viewport : _scroll_rect.transform as RectTransform;
            var content = _scroll_rect.content;
            pageWidth = view.rect.width;
            ChildScrollSnapItems.Clear();
            for (int i = 0; i < content.childCount; i++)
            {
                var page = (RectTransform)content.GetChild(i);
                page.anchoredPosition = new Vector2(i * pageWidth, 0f);
                ChildScrollSnapItems.Add(page.GetComponent<IScrollSnapItem>());
            }
            content.sizeDelta = new Vector2(content.childCount * pageWidth, content.sizeDelta.y);
        }

        protected void MoveContent(float x)
        {
            _scroll_rect.content.anchoredPosition = new Vector2(x, _scroll_rect.content.anchoredPosition.y);
        }
    }

    public class HorizontalScrollSnap : ScrollSnapBase, IEndDragHandler
    {
        /// <summary>Lays the pages out again (some may have come or gone) and stays on the current page.</summary>
        public void RefreshLayOut()
        {
            Layout();
            MoveContent(-CurrentPage * pageWidth);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            GoToScreen(CurrentPage);
        }
    }
}
