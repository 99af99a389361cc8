using UnityEngine;

using A;
using ni.game.based.text;

namespace ni.ui
{
    /// <summary>
    /// Text the player types: a click focuses it, then WindowManager sends it the pressed keys
    /// (letters, digits, space, '-', '.', Backspace) until Return, Escape or a click elsewhere.
    /// GameContext.isInputBlocked is set while it has the focus.
    /// </summary>
    public class TextField : TextObjectTMP
    {
        internal static TextField ourFocused;

        protected override void onCreated()
        {
            addDestroyHandler(() => { if (ourFocused == this) focus(false); });
        }

        public override void onLBClick()
        {
            base.onLBClick();
            focus(true);
        }

        internal void focus(bool f)
        {
            ourFocused = f ? this : null;
            GameContext.isInputBlocked = f;
        }

        internal void type(KeyCode k, bool shift)
        {
            string text = getText();
            if (k == KeyCode.Backspace)
            {
                if (text.Length > 0) setTextAsIs(text.Substring(0, text.Length - 1));
            }
            else if (k == KeyCode.Return || k == KeyCode.KeypadEnter || k == KeyCode.Escape)
            {
                focus(false);
            }
            else if (k >= KeyCode.A && k <= KeyCode.Z)
            {
                char c = (char) ('a' + (k - KeyCode.A));
                setTextAsIs(text + (shift ? char.ToUpper(c) : c));
            }
            else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9)
            {
                setTextAsIs(text + (char) ('0' + (k - KeyCode.Alpha0)));
            }
            else if (k == KeyCode.Space || k == KeyCode.Minus || k == KeyCode.Period)
            {
                setTextAsIs(text + (k == KeyCode.Space ? ' ' : k == KeyCode.Minus ? (shift ? '_' : '-') : '.'));
            }
        }
    }
}
