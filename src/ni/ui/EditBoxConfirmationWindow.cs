/*
 * Text prompt window that looks up its buttons by name once at creation and wires them. The action
 * button calls whatever delegate is set at click time, and the cancel button destroys the window.
 * Texts are set through TextObjectTMP children, which are created when missing. The typed value is
 * read from the TextField child on demand.
 */
using App.Locking;
using ni.game.based;
using ni.game.based.text;

namespace ni.ui
{
    /// <summary>
    /// Asks for a text: "FirstText" prompt, a TextField named "TextField", "ActionButton" runs the
    /// action delegate and "CancelButton" closes the window.
    /// </summary>
    public class EditBoxConfirmationWindow : UIWindowBase
    {
        private ActionCallback myAction;

        protected override void onCreated()
        {
            NIButtonBase action = getChildByName<NIButtonBase>("ActionButton");
            if (action != null)
            {
                // The delegate is read at click time, so setActionDelegate may come after
                // creation; without a delegate the click does nothing and the window stays open.
                action.addListener(b => { if (myAction != null) myAction(); });
            }
            NIButtonBase cancel = getChildByName<NIButtonBase>("CancelButton");
            if (cancel != null)
            {
                cancel.addListener(b => destroy());
            }
        }

        public void setFirstText(string t)
        {
            TextObjectTMP.getOrCreate(this, "FirstText").setText(t);
        }

        public void setActionButtonText(string t)
        {
            setButtonText("ActionButton", t);
        }

        public void setCancelButtonText(string t)
        {
            setButtonText("CancelButton", t);
        }

        private void setButtonText(string button, string t)
        {
            BaseObject b = getChildByName<BaseObject>(button);
            if (b != null)
            {
                TextObjectTMP.getOrCreate(b, "Label").setText(t);
            }
        }

        public void setActionDelegate(ActionCallback d)
        {
            myAction = d;
        }

        public string getTextFieldValue()
        {
            TextField field = getChildByName<TextField>("TextField");
            // A layout without a text field gives an empty string.
            return field != null ? field.getText() : string.Empty;
        }
    }
}
