using A;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;

namespace dracula.ui
{
    /// <summary>
    /// Hover popup of a map level button: one text line, shown at a point and hidden again.
    /// </summary>
    public class MapInfoPopup : BaseObject
    {
        private static readonly Str LEVEL_INFO = Str.create("%level_info%");

        protected TextObjectTMP myText;

        /// <summary>
        /// Creates the text; layer and order place the popup in front (Z = -layer - order / 1000).
        /// </summary>
        public void initialize(int layer, int order, float fadeTime)
        {
            myText = createObject<TextObjectTMP>();
            myText.name = "PopupText";
            addChild(myText, new Vector3(0f, 0f, -layer - order / 1000f), false);
        }

        public void setTexts(int levelNum)
        {
            myText.setTextAsIs(string.Format(GameContext.localization.getString(LEVEL_INFO), levelNum));
        }

        /// <summary>
        /// Stays hidden while a tutorial is active.
        /// </summary>
        public void showPopup(Vector3 pos)
        {
            if (GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).getValue() > 0f)
                return;
            transform.position = pos;
            setActive(true);
        }

        public void hidePopup(bool now = false)
        {
            setActive(false);
        }
    }
}
