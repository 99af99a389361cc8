/*
 * Factory that builds DraculaMapWindow objects through BaseObjectFabric; the constructor only
 * forwards false and true to its base.
 */
using System;
using ni.game.based;
using ni.game.based.sound;
using ni.game.logic;
using ni.ui;
using UnityEngine;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;
using String = System.String;
using ni.events;
using ni.utils.calc;
using ni.utils.str;

namespace dracula.ui
{
    public class DraculaMapWindowFabric : BaseObjectFabric<DraculaMapWindow>
    {
        public DraculaMapWindowFabric() : base ( false, true )
        {
        }
    }
}
