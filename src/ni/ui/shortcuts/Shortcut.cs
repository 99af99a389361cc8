using UnityEngine;

using App.Locking;
using ni.utils.str;

namespace ni.ui.shortcuts
{
    public delegate bool Condition();

    /// <summary>
    /// A key with exact Alt/Ctrl/Shift modifiers that runs an action when pressed (and again while
    /// held when repeat is set) if its condition allows; onRelease runs when the key is let go.
    /// </summary>
    public class Shortcut
    {
        public readonly KeyCode myKey;
        public readonly Str myId;
        public readonly bool myAlt;
        public readonly bool myCtrl;
        public readonly bool myShift;
        public readonly ActionCallback myAction;
        public readonly Condition myCondition;
        public readonly bool myRepeat;
        public readonly ActionCallback myOnRelease;

        internal bool myHeld;
        internal float myNextRepeatTime;

        public Shortcut(KeyCode key, Str id, bool alt, bool ctrl, bool shift, ActionCallback action, Condition cond, bool repeat, ActionCallback onRelease)
        {
            myKey = key;
            myId = id;
            myAlt = alt;
            myCtrl = ctrl;
            myShift = shift;
            myAction = action;
            myCondition = cond;
            myRepeat = repeat;
            myOnRelease = onRelease;
        }

        internal bool canRun()
        {
            return myCondition == null || myCondition();
        }
    }
}
