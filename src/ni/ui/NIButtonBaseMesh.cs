using System.Collections.Generic;
using UnityEngine;

using A;
using ni.game.based;
using ni.utils.str;

namespace ni.ui
{
    /// <summary>
    /// Button drawn by an animation. A click calls the listeners, then runs BUTTON_ACTION (an
    /// action id registered with the ShortcutManager) unless a listener blanked it.
    /// </summary>
    public class NIButtonBaseMesh : MeshAnimatorObject
    {
        private const float RepeatedClickTime = 0.5f;

        public string BUTTON_ACTION = string.Empty;

        private readonly List<MeshButtonListener> myListeners = new List<MeshButtonListener>();
        private bool myEnabled = true;
        private bool myBlockRepeatedClick;
        private float myLastClickTime = float.NegativeInfinity;

        public void addListener(MeshButtonListener l)
        {
            myListeners.Add(l);
        }

        public void setEnabled(bool e)
        {
            myEnabled = e;
        }

        /// <summary>Ignores a click that comes within half a second of the previous one.</summary>
        public void setBlockRepeatedClick(bool b)
        {
            myBlockRepeatedClick = b;
        }

        /// <summary>The button no longer takes hover or clicks.</summary>
        public void clearHoverCollider()
        {
            removeCollider();
        }

        public override void onLBClick()
        {
            if (!myEnabled) return;
            if (myBlockRepeatedClick && Time.time - myLastClickTime < RepeatedClickTime) return;
            myLastClickTime = Time.time;
            base.onLBClick();
            foreach (MeshButtonListener l in myListeners.ToArray())
            {
                l(this);
            }
            if (!string.IsNullOrEmpty(BUTTON_ACTION))
            {
                GameContext.Shortcuts.runAction(Str.create(BUTTON_ACTION));
            }
        }
    }
}
