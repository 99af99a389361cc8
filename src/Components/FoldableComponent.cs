/*
 * Base class for editor panels that can collapse into a one-line folded strip. The folded state
 * lives in Preferences under componentName plus "_Folded". The fold button sets it to true and
 * fires a FoldedEvent. GetHeight and IsFolded read the state back, and IsFolded also switches
 * which of the window and the strip is active. Subclasses assign windowObject and componentName
 * before calling base.onCreated, which looks up the fold button and builds the strip at the
 * window's width.
 */
using A;
using System.IO;
using UnityEngine;

using ni.animation.mesh;
using ni.dump;
using ni.settings;
using ni.game;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils;

using ni.exception;
using ni.events;
using ni.collections;
using ni.game.based.ui.minitab;

using Events;
using LevelLayers;
using Widgets;

namespace Components
{
    public class FoldableComponent : BaseObject 
    {
        protected UIWindowBaseObject windowObject;

        protected FoldedPanel foldedPanel;

        public float GetWidth()
        {
            return windowObject.getWindowSize().x;
        }

        public float GetHeight()
        {
            if (! Preferences.getBool(componentName + "_Folded", false))
            {
                return windowObject.getWindowSize().y;
            }
            return foldedPanel.GetHeight();
        }

        protected override void onCreated()
        {
            NIButton foldBtn = getChildByName<NIButton>("FoldingButton");
            if (foldBtn != null)
            {
                foldBtn.addListener(onFoldButtonPressed);
            }
            else
            {
                // Without a FoldingButton child no folded strip is made, and IsFolded then leaves
                // window visibility alone.
                foldable = false;
            }

            if (foldable)
            {
                foldedPanel = FoldedPanel.Create(componentName, GetWidth());
                addChild(foldedPanel);
            }
        }

        private void onFoldButtonPressed(NIButtonBase nb)
        {
            Preferences.setBool(componentName + "_Folded", true, true);
            // Nothing in this method switches visibility; IsFolded does that the next time it is
            // called.
            GameContext.EventBus.fireEvent<FoldedEvent>(new FoldedEvent(componentName));
        }

        protected bool IsFolded()
        {
            bool isFolded = Preferences.getBool(componentName + "_Folded", false);
            if (foldable)
            {
                foldedPanel.setActive(isFolded);
                windowObject.setActive(!isFolded);
            }
            return isFolded;
        }

        public virtual void SetFolded(bool i_fold) {}
        public virtual void apply() {}

        protected string componentName = string.Empty;
        protected bool foldable = true;       // не во всех панелях есть это кнопка
    }
}
