using UnityEngine;

namespace ni.ui.dragdrop
{
    public static class DragDropHelper
    {
        /// <summary>Called while dragging with the world offset from the dragged object's grab point to the mouse.</summary>
        public delegate void DragDelegate(Vector3 delta);
    }
}
