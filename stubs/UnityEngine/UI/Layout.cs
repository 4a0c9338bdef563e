// Stand-in for UnityEngine.UI's ScrollRect, CanvasScaler and layout groups: data holders, no layout is computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 m_NormalizedPosition = new Vector2(0, 1);
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Where the content is scrolled to (y 1 top, 0 bottom, below 0 pulled past the end); a move fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition.x == value.x && m_NormalizedPosition.y == value.y) return;
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public class GridLayoutGroup : LayoutGroup { }
}
