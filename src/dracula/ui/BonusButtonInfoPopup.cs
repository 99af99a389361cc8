using A;
using ni.utils.str;

namespace dracula.ui
{
    /// <summary>
    /// Hover popup of a bonus button; its text is a localization key such as "%ointment%".
    /// </summary>
    public class BonusButtonInfoPopup : MapInfoPopup
    {
        public void setTexts(string key)
        {
            myText.setTextAsIs(GameContext.localization.getString(Str.create(key)));
        }
    }
}
