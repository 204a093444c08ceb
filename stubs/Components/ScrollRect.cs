// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect, horizontal position only (no layout, no inertia).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // The content starts at anchoredPosition.x 0 and scrolls left across the width that it has more
    // than the view (this object's RectTransform): x = -horizontalNormalizedPosition * that width.
    public class ScrollRect : Behaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        public float horizontalNormalizedPosition
        {
            get
            {
                float width = ScrollableWidth();
                return width > 0f ? -m_Content.anchoredPosition.x / width : 0f;
            }
            set
            {
                float width = ScrollableWidth();
                if (width > 0f) MoveContentTo(-value * width);
            }
        }

        public void Rebuild(CanvasUpdate executing) { }

        // For StandIn.Driver.Scroll: a drag by dx, held within the scrollable width as the view
        // springs back there once let go.
        internal void StandInDrag(float dx)
        {
            if (m_Content == null) return;
            float width = Mathf.Max(ScrollableWidth(), 0f);
            MoveContentTo(Mathf.Clamp(m_Content.anchoredPosition.x + dx, -width, 0f));
        }

        private float ScrollableWidth()
        {
            var view = transform as RectTransform;
            if (m_Content == null || view == null) return 0f;
            return m_Content.sizeDelta.x - view.sizeDelta.x;
        }

        private void MoveContentTo(float x)
        {
            var position = m_Content.anchoredPosition;
            if (position.x == x) return;
            m_Content.anchoredPosition = new Vector2(x, position.y);
            m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, 0f));
        }
    }
}
