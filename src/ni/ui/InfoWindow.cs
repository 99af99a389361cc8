/*
 * Message window that, at creation, wires its OK button to destroy it, and fills its two texts
 * through named children created when missing.
 */
using ni.game.based.text;

namespace ni.ui
{
    /// <summary>Message window: texts "HeadText" and "InfoText"; the button "OkButton" closes it.</summary>
    public class InfoWindow : UIWindowBase
    {
        protected override void onCreated()
        {
            NIButtonBase ok = getChildByName<NIButtonBase>("OkButton");
            // A layout without OkButton gets no close wiring.
            if (ok != null)
            {
                ok.addListener(b => destroy());
            }
        }

        public void setHeadText(string t)
        {
            TextObjectTMP.getOrCreate(this, "HeadText").setText(t);
        }

        public void setInfoText(string t)
        {
            TextObjectTMP.getOrCreate(this, "InfoText").setText(t);
        }
    }
}
