/*
 * Shows a tutorial box over an owner object and keeps a shared game variable raised while the box
 * exists. Creation sets the variable to 1 and registers a destroy handler that sets it back to 0,
 * so the flag follows the box's lifetime. A left click on the box destroys it. The caller then
 * runs setup, which stores the owner, finds the layout children and fills the text. It also lets a
 * subclass resize the background, sizes the box from that background, and moves the box in front
 * of the owner.
 */
using A;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using UnityEngine;

namespace ni.game.tutorial
{
    /// <summary>
    /// Tutorial box shown over its owner object with a text. While it exists the calc variable
    /// IsTutorialActive is 1; a click on the box closes it. Layout children: "TooltipBack"
    /// (Multiline), "TutorialText" (TextObjectTMP), "MouseIcon".
    /// </summary>
    public class BaseTutorialWindow : BaseObject
    {
        public string myText;

        protected Multiline myTooltipBack;
        protected TextObjectTMP myTutorialText;
        protected BaseObject myMouseIcon;
        protected Vector3 myOriginalTutorialTextPosition;

        private BaseObject myOwner;

        protected override void onCreated()
        {
            base.onCreated();
            GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).setValue(1f);
            // Pairs with the line above, so the variable drops back to 0 however the box is
            // destroyed.
            addDestroyHandler(delegate
            {
                GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).setValue(0f);
            });
            setLBClickListener(destroy);
            // The collider lets the box receive the left click that destroys it.
            addCollider(null);
        }

        public virtual void setup(BaseObject tooltipOwner)
        {
            onSetup(tooltipOwner);
            // Positioning comes after onSetup because setBoxPosition reads myOwner, which onSetup
            // assigns.
            setBoxPosition();
        }

        protected virtual void onSetup(BaseObject tooltipOwner)
        {
            myOwner = tooltipOwner;
            myTooltipBack = getChildByName<Multiline>("TooltipBack");
            myTutorialText = getChildByName<TextObjectTMP>("TutorialText");
            myMouseIcon = getChildByName<BaseObject>("MouseIcon");
            if (myTutorialText != null)
            {
                myOriginalTutorialTextPosition = myTutorialText.transform.localPosition;
                // A null myText is shown as an empty string.
                myTutorialText.setTextAsIs(myText ?? "");
            }
            // resizeBox runs before the size is read, so a subclass can change the background
            // first; with no background the width is 0 and the box size is left as it was.
            resizeBox();
            if (getWindowWidth() > 0f)
                setSize(getWindowWidth(), getWindowHeight());
        }

        protected virtual BaseObject getContent()
        {
            return null;
        }

        protected virtual void resizeBox()
        {
        }

        public float getWindowWidth()
        {
            return myTooltipBack != null ? myTooltipBack.getWindowWidth() : 0f;
        }

        public float getWindowHeight()
        {
            return myTooltipBack != null ? myTooltipBack.getBoundsSize().y : 0f;
        }

        /// <summary>
        /// Places the box just in front of its owner.
        /// </summary>
        protected void setBoxPosition()
        {
            if (myOwner == null)
                return;
            Vector3 p = myOwner.transform.position;
            // The box keeps the owner's x and y and takes a z one less; an owner at (2, 3, 5)
            // gives a box at (2, 3, 4).
            transform.position = new Vector3(p.x, p.y, p.z - 1f);
        }
    }
}
