/*
 * Drop-down list of the dots passed to RefreshDots, letting the user pick one to select in the
 * level editor. The list begins with a placeholder at index 0, so list index i maps to dot i-1 in
 * myDotsListObjects. onDotSelected turns a list choice into an editor selection, and
 * onDotSelectedSmth moves the list to match a dot selected elsewhere. Picking the placeholder
 * selects the whole entity again.
 */
using A;
using System;
using System.Collections.Generic;
using UnityEngine;

using ni.animation.mesh;
using ni.dump;
using ni.settings;
using ni.game;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.spots;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils;
using ni.utils.str;

using ni.exception;
using ni.events;
using ni.collections;
using ni.game.based.ui.minitab;

using Components;
using Events;
using LevelLayers;
using Widgets;

namespace ControlFlowNodes
{
    public class DotListComponent : FoldableComponent 
    {
        private static readonly Str myPanelNid = Str.create("Data/windows/EditorDotsListPanel");

        private DropDownList myDotsList;

        private List<Dot> myDotsListObjects;

        private void onDotSelected()
        {
            EditablePart entity = SelectionSet.GetSingle();
            if (entity != null)
            {
                int i = myDotsList.getSelectedItemIndex();
                // Index 0 is the placeholder; for example, index 3 selects myDotsListObjects[2].
                if (i > 0)
                {
                    Dot dot = myDotsListObjects[i - 1];
                    SceneUtil.getLevelEditor().SelectDot(dot);
                }
                else
                {
                    SceneUtil.getLevelEditor().SelectSingle(entity);
                }
            }
        }

        protected override void onCreated()
        {
            componentName = "DotsComponent";

            windowObject = GameContext.Ui.createAsControl<UIWindowBaseObject>("DotsListPanel");
            windowObject.loadFromFile(myPanelNid);

            addChild(windowObject);

            // base.onCreated runs only after windowObject is set, because it reads the window
            // width to size the folded strip.
            base.onCreated();

            myDotsList = getChildByName<DropDownList>("DotsList");
            myDotsList.setOnSelectItemDelegate(onDotSelected);

            listenEvents<DotSelectedEvent>(onDotSelectedSmth);
        }

        public void RefreshDots(List<Dot> i_dots)
        {
            // While folded, nothing is rebuilt and the stored dot list keeps its previous
            // contents.
            if (IsFolded()) return;

            myDotsListObjects = i_dots;
            List<Str> list = new List<Str>();
            list.Add(myNoDotStr);
            for (int i = 0; i < i_dots.Count; ++i)
            {
                // Each label is the dot's data, then " (hidden)" when the dot is not visible in
                // the editor, then " id#" and its id, e.g. spawn (hidden) id#4.
                list.Add(Str.create(i_dots[i].myData + 
                    (i_dots[i].myIsVisibleInEditor ? string.Empty : " (hidden)") +
                    " id#" + i_dots[i].myId));
            }

            myDotsList.initialize(list);

            Dot selectedDot = SceneUtil.getLevelEditor().selectedDot;
            if (selectedDot != null)
            {
                int index = myDotsListObjects.IndexOf(selectedDot);
                // A selected dot that is absent from the new list leaves the drop-down at whatever
                // initialize chose.
                if (index != -1)
                {
                    myDotsList.setSelectedItemIndex(index + 1);
                }
            }
            else
            {
                myDotsList.setSelectedItemIndex(0);
            }
        }

        private static readonly Str myNoDotStr = Str.create("<< Select dot >>");

        private void onDotSelectedSmth(DotSelectedEvent de)
        {
            // Events that arrive before the first RefreshDots, or that name a dot not in the list,
            // change nothing.
            if (myDotsListObjects != null)
            {
                int dotInd = myDotsListObjects.IndexOf(de.dot);
                if (dotInd != -1)
                {
                    myDotsList.setSelectedItemIndex(dotInd + 1);
                    return;
                }
            }
        }

    }
}
