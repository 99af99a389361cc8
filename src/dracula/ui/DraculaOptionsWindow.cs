/*
 * Subclasses OptionsWindow without adding or overriding any member, so it behaves as its base.
 */
using System;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Object = UnityEngine.Object;

namespace dracula.ui
{
    public class DraculaOptionsWindow : OptionsWindow
    {
    }
}
