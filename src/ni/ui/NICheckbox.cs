/*
 * Checkbox built on the button click: the state flips and the mark updates before the listeners
 * run, so they read the new state.
 */
using ni.game.based.text;

namespace ni.ui
{
    /// <summary>A click toggles the checked state, then notifies the listeners. A child text shows the mark.</summary>
    public class NICheckbox : NIButton
    {
        private bool myChecked;

        protected override void onCreated()
        {
            base.onCreated();
            showMark();
        }

        public void setChecked(bool c)
        {
            // Setting the state directly does not call the listeners.
            myChecked = c;
            showMark();
        }

        public bool isChecked()
        {
            return myChecked;
        }

        public override void onLBClick()
        {
            // When disabled, the state does not flip and no listener is called.
            if (!myEnabled) return;
            myChecked = !myChecked;
            showMark();
            base.onLBClick();
        }

        private void showMark()
        {
            TextObjectTMP.getOrCreate(this, name + "_Mark").setTextAsIs(myChecked ? "[x]" : "[ ]");
        }
    }
}
