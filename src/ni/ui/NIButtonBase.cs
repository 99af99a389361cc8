/*
 * Button that keeps its click listeners in the order they were added and calls each one on a left
 * click while enabled.
 */
using System.Collections.Generic;

using ni.game.based;

namespace ni.ui
{
    /// <summary>Button: a left click calls the listeners while it is enabled.</summary>
    public class NIButtonBase : BaseObject
    {
        private readonly List<ButtonListener> myListeners = new List<ButtonListener>();
        protected bool myEnabled = true;

        public void addListener(ButtonListener l)
        {
            myListeners.Add(l);
        }

        public void removeAllListeners()
        {
            myListeners.Clear();
        }

        public void setEnabled(bool e)
        {
            myEnabled = e;
        }

        public override void onLBClick()
        {
            // A disabled button also skips the base click handling.
            if (!myEnabled) return;
            base.onLBClick();
            // A copy is iterated, so a listener may add or remove listeners during the click; the
            // changes take effect on the next click.
            foreach (ButtonListener l in myListeners.ToArray())
            {
                l(this);
            }
        }
    }
}
