// Stand-in for the mouse cursor: logs the cursor that would be shown.
using UnityEngine;

namespace ni.ui
{
    public class CursorManager
    {
        public void resetCursor()
        {
            Debug.Log("cursor: default");
        }

        public void setCursor(int c)
        {
            Debug.Log("cursor: " + c);
        }
    }
}
