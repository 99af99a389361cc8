using ni.game.based;
using ni.game.based.text;
using UnityEngine;

namespace dracula.ui
{
    /// <summary>
    /// Speech popup of the face tutorial box (layout Data/Windows/FaceTutorialPopup with a
    /// "PopupText" text).
    /// </summary>
    public class FaceTutorialPopup : BaseObject
    {
        private const float PADDING = 0.4f;

        private TextObjectTMP text()
        {
            return getChildByName<TextObjectTMP>("PopupText");
        }

        public void setText(string t)
        {
            text().setTextAsIs(t);
        }

        /// <summary>
        /// Size of the text plus padding.
        /// </summary>
        public Vector2 getSize()
        {
            return new Vector2(text().getTextWidth() + PADDING, text().getTextHeight() + PADDING);
        }
    }
}
