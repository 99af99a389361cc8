/*
 * Maps action ids to keys. myActions holds a keyless template per registered id, and myBindings
 * keeps every entry read from the bindings file. Whichever of loadBindings and
 * registerShortcutAction runs second does the matching through bind. bind adds one concrete
 * Shortcut per matching entry to myShortcuts, and update polls those every frame. runAction runs a
 * template directly, without any key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using A;
using App.Locking;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.ui.shortcuts
{
    /// <summary>
    /// Keyboard shortcuts. Actions registered by id get their keys from a bindings file such as
    /// Common/Data/Shortcuts ({"bindings":[{"id":"save.level","key":"S","ctrl":true}, ...]}).
    /// </summary>
    public class ShortcutManager
    {
        /// <summary>
        /// A held repeating shortcut fires again 0.4 s after the press and then at least 0.05 s
        /// apart. For example, a press at t=1.0 repeats at or after 1.4, then 1.45, and so on.
        /// </summary>
        private const float RepeatDelay = 0.4f;
        private const float RepeatInterval = 0.05f;

        private readonly List<Shortcut> myShortcuts = new List<Shortcut>();
        private readonly List<JsonSerializer> myBindings = new List<JsonSerializer>();
        /// <summary>
        /// Str keys match by their interned instance, so lookups must use Str.create or an existing
        /// Str.
        /// </summary>
        private readonly Dictionary<Str, Shortcut> myActions = new Dictionary<Str, Shortcut>();

        /// <summary>Reads the bindings file (a path under Common/) and binds the actions already registered.</summary>
        public void loadBindings(string pathUnderCommon)
        {
            string text = ResourceLoader.loadText(pathUnderCommon);
            JsonSerializer json = text == null ? null : JsonSerializer.parse(text);
            JsonSerializer.Array bindings = json == null ? null : json.getArray("bindings");
            for (int i = 0; bindings != null && i < bindings.size(); i++)
            {
                JsonSerializer b = bindings.getItem(i);
                // Every entry is kept, even one whose id is not registered yet, so a later
                // registerShortcutAction can still bind it.
                myBindings.Add(b);
                Shortcut action;
                if (myActions.TryGetValue(Str.create(b.getString("id", string.Empty)), out action))
                {
                    bind(b, action);
                }
            }
        }

        public void addShortcut(Shortcut s)
        {
            myShortcuts.Add(s);
        }

        /// <summary>Binds the action to every key the bindings give for id.</summary>
        public void registerShortcutAction(Str id, ActionCallback action, Condition cond, bool repeat)
        {
            Shortcut template = new Shortcut(KeyCode.None, id, false, false, false, action, cond, repeat, null);
            // Registering an id again replaces the template used by runAction; shortcuts already
            // added for that id stay in myShortcuts.
            myActions[id] = template;
            foreach (JsonSerializer b in myBindings)
            {
                if (b.getString("id", string.Empty) == id.String)
                {
                    bind(b, template);
                }
            }
        }

        private void bind(JsonSerializer b, Shortcut action)
        {
            KeyCode key;
            // The key name is parsed ignoring case, so "s" gives KeyCode.S. A missing "key" parses
            // as an empty string, fails, and is logged.
            if (!Enum.TryParse(b.getString("key", string.Empty), true, out key))
            {
                Debug.LogWarning("Shortcut " + action.myId + ": unknown key " + b.getString("key", string.Empty));
                return;
            }
            // A missing modifier flag means that modifier must be up, because update needs an
            // exact match. Bound shortcuts get no onRelease.
            addShortcut(new Shortcut(key, action.myId, b.getBool("alt", false), b.getBool("ctrl", false), b.getBool("shift", false),
                action.myAction, action.myCondition, action.myRepeat, null));
        }

        /// <summary>Runs the action registered under id if its condition allows; false when it did not run.</summary>
        public bool runAction(Str id)
        {
            Shortcut s;
            // Only the condition is checked here: keys, modifiers and isInputBlocked do not
            // matter.
            if (!myActions.TryGetValue(id, out s) || !s.canRun()) return false;
            s.myAction();
            return true;
        }

        /// <summary>Called by WindowManager each frame: key presses, held keys and releases.</summary>
        public void update()
        {
            InputState input = GameContext.Ui;
            float now = Time.time;
            for (int i = 0; i < myShortcuts.Count; i++)
            {
                Shortcut s = myShortcuts[i];
                if (Input.GetKeyDown(s.myKey))
                {
                    // For example, a Ctrl+S binding does not fire on Ctrl+Shift+S. A blocked or
                    // refused press leaves myHeld false, so no repeat or release follows.
                    if (!GameContext.isInputBlocked && s.myAlt == input.isAnyAltPressed() && s.myCtrl == input.isAnyControlPressed()
                        && s.myShift == input.isAnyShiftPressed() && s.canRun())
                    {
                        s.myHeld = true;
                        s.myNextRepeatTime = now + RepeatDelay;
                        s.myAction();
                    }
                }
                else if (s.myHeld && !Input.GetKey(s.myKey))
                {
                    s.myHeld = false;
                    if (s.myOnRelease != null) s.myOnRelease();
                }
                else if (s.myHeld && s.myRepeat && now >= s.myNextRepeatTime && s.canRun())
                {
                    s.myNextRepeatTime = now + RepeatInterval;
                    s.myAction();
                }
            }
        }
    }
}
