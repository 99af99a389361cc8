using A;
using App.Locking;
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
        private float myFadeTime;
        private Tween myFade;

        /// <summary>
        /// Creates the text; layer and order place the popup in front (Z = -layer - order / 1000).
        /// The popup fades in and out over fadeTime seconds.
        /// </summary>
        public void initialize(int layer, int order, float fadeTime)
        {
            myFadeTime = fadeTime;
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
            fadeTo(1f, null);
        }

        /// <summary>Fades out, or with now hides at once.</summary>
        public void hidePopup(bool now = false)
        {
            if (now)
            {
                if (myFade != null)
                    myFade.destroy();
                rendererHolder.setAlpha(0f);
                setActive(false);
            }
            else
            {
                fadeTo(0f, delegate { setActive(false); });
            }
        }

        /// <summary>Runs the renderer's alpha from its value to alpha over the fade time, in place of a running fade.</summary>
        private void fadeTo(float alpha, ActionCallback done)
        {
            if (myFade != null)
                myFade.destroy();
            myFade = TweenFactory.createAlphaTo(rendererHolder, true, rendererHolder.getColor().a, alpha, myFadeTime, null);
            myFade.setOnComplete(done);
            TweenRunner.run(myFade);
        }
    }
}
