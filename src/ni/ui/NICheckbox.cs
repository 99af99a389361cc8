namespace ni.ui
{
    /// <summary>A click toggles the checked state, then notifies the listeners.</summary>
    public class NICheckbox : NIButton
    {
        private bool myChecked;

        public void setChecked(bool c)
        {
            myChecked = c;
        }

        public bool isChecked()
        {
            return myChecked;
        }

        public override void onLBClick()
        {
            if (!myEnabled) return;
            myChecked = !myChecked;
            base.onLBClick();
        }
    }
}
