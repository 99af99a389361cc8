using UnityEngine;

namespace ni.ui.dragdrop
{
    public static class DragDropHelper
    {
        /// <summary>Called while dragging with the world offset moved since the previous call.</summary>
        public delegate void DragDelegate(Vector3 delta);
    }
}
