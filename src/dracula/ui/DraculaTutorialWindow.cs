/*
 * Tutorial tooltip that adds a help icon and sizes its background to its text, then places the
 * mouse icon, help icon and text from the resulting window size.
 */
using ni.game.based;
using ni.game.tutorial;
using UnityEngine;
using Object = UnityEngine.Object;

namespace dracula.ui
{
    public class DraculaTutorialWindow : BaseTutorialWindow
    {
        private MeshAnimatorObject myHelpIcon;

        
        protected override void onSetup(BaseObject tooltipOwner)
        {
            // Fetched before base.onSetup; resizeBox skips the help icon while this field is null.
            myHelpIcon = getChildByName<MeshAnimatorObject>("HelpIcon");
            base.onSetup(tooltipOwner);
        }

        protected override void resizeBox()
        {
            if (myTooltipBack != null && myTutorialText != null)
            {
                float width = myTutorialText.getTextWidth();
                
                // The middle parts stretch with the text but never below 3.5 wide or 0 high: text
                // width 5 gives 4.25, and width 3 gives 3.5.
                float widthPart = Mathf.Max(width - 0.75f, 3.5f);
                float heightPart = Mathf.Max(myTutorialText.getTextHeight() - 0.9f, 0);
                
                myTooltipBack.setPartWidth(2, widthPart);
                myTooltipBack.setPartHeight(2, heightPart);
                myTooltipBack.applyModifications();

                if (myMouseIcon != null)
                {
                    myMouseIcon.transform.localPosition = new Vector3(getWindowWidth() - 1.42f, 1.28f - getWindowHeight(), myMouseIcon.transform.localPosition.z);
                }
                
                if (myHelpIcon != null)
                {
                    myHelpIcon.transform.localPosition = new Vector3(1.02f, -getWindowHeight() / 2 + 0.66f, -0.0199f);
                }
                
                if (!string.IsNullOrEmpty(myText))
                {
                    // The text is placed right of the help icon at x = 2 + width/2, so text 5 wide
                    // sits at 4.5.
                    myTutorialText.transform.localPosition = new Vector3(2f + width / 2, -getWindowHeight() / 2 + 0.3f, myOriginalTutorialTextPosition.z);
                }
            }
        }
    }
}
