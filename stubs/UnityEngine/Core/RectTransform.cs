// Stand-in for UnityEngine.RectTransform: a Transform with a UI rectangle (anchors, pivot, size).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        // Size from sizeDelta plus the anchors' spread over the parent's rect.
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size = new Vector2(size.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width, size.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(RectTransform.Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size, m_SizeDelta.y); else m_SizeDelta = new Vector2(m_SizeDelta.x, size);
        }
        public enum Axis { Horizontal = 0, Vertical = 1 }
    }
}
