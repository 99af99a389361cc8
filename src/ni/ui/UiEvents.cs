using UnityEngine;

using ni.events;

namespace ni.ui
{
    public class KeyDownEvent : AbstractEvent
    {
        public readonly KeyCode myKeyCode;

        public KeyDownEvent(KeyCode key)
        {
            myKeyCode = key;
        }
    }

    /// <summary>Fired on every mouse release that did not move the mouse (a click), on an object or not.</summary>
    public class MouseClickEvent : AbstractEvent
    {
        public readonly bool isLeftButtonClick;

        public MouseClickEvent(bool left)
        {
            isLeftButtonClick = left;
        }
    }

    public class ScreenSizeEvent : AbstractEvent
    {
    }

    /// <summary>bounds is in viewport coordinates (0..1).</summary>
    public class RubberBandSelectionEvent : AbstractEvent
    {
        public readonly Rect bounds;

        public RubberBandSelectionEvent(Rect r)
        {
            bounds = r;
        }
    }
}
