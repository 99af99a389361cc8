/*
 * Options window that wires its close button to destroy the window at creation; a layout without
 * CloseButton gets no wiring.
 */
namespace ni.ui
{
    /// <summary>Options window; the button "CloseButton" closes it.</summary>
    public class OptionsWindow : UIWindowBase
    {
        protected override void onCreated()
        {
            NIButtonBase close = getChildByName<NIButtonBase>("CloseButton");
            if (close != null)
            {
                close.addListener(b => destroy());
            }
        }
    }
}
