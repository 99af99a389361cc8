using UnityEngine;

namespace ni.ui
{
    /// <summary>Keyboard state and the result of the last mouse hit test.</summary>
    public class InputState
    {
        /// <summary>While set, colliders take no hover or clicks (during drags).</summary>
        public bool SuppressColliders;

        protected bool myRaycastHitsEmpty = true;

        public bool isAnyControlPressed()
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        }

        public bool isAnyShiftPressed()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        public bool isAnyAltPressed()
        {
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }

        public bool isKeyPressed(KeyCode k)
        {
            return Input.GetKey(k);
        }

        /// <summary>True when the last mouse press or release hit no object.</summary>
        public bool isRaycastHitsEmpty()
        {
            return myRaycastHitsEmpty;
        }
    }
}
