/*
 * Two spin controls that edit the X and Y scale of the selected entity's LabelData, with the fold
 * state stored under LabelComponent. Each spin writes its own axis as soon as its value changes.
 * Refresh copies both scales back into the spins and then calls the label's UpdateDelegate when
 * one is set.
 */
using A;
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
using ni.utils.str;

using ni.exception;
using ni.events;
using ni.collections;
using ni.game.based.ui.minitab;

using Components;
using LevelLayers;

namespace ControlFlowNodes
{
    public class ScaleComponent : FoldableComponent 
    {
        private static readonly Str myPanelNid = Str.create("Data/windows/EditorLabelComponentPanel");

        private NISpinControl mySCX;
        private NISpinControl mySCY;

        protected override void onCreated()
        {
            componentName = "LabelComponent";

            windowObject = GameContext.Ui.createAsControl<UIWindowBaseObject>(componentName);
            windowObject.loadFromFile(myPanelNid);

            addChild(windowObject);

            base.onCreated();

            mySCX = getChildByName<NISpinControl>("ScaleXSpin");
            mySCX.setOnValueChangeDelegate(
                delegate(float val)
                {               
                    // GetSingle returns null unless exactly one entity is selected, and then there
                    // is no label to scale.
                    LabelData lt = SelectionSet.GetSingle()?.getComponent<LabelData>(LabelData.Key);

                    if (lt != null)
                    {
                        lt.setScaleX(val);
                    }
                }
            );

            mySCY = getChildByName<NISpinControl>("ScaleYSpin");
            mySCY.setOnValueChangeDelegate(
                delegate(float val)
                {
                    // The Y spin uses the same null-safe lookup as the X spin: with no single
                    // selection or no LabelData, nothing changes.
                    LabelData lt = SelectionSet.GetSingle()?.getComponent<LabelData>(LabelData.Key);

                    if (lt != null)
                    {
                        lt.setScaleY(val);
                    }
                }
            );
        }

        public bool Refresh(EntityBase i_entity)
        {
            // While folded, nothing is read and true is returned, even when the entity has no
            // label.
            if (IsFolded())
            {
                return true;
            }

            LabelData cLt = i_entity.getComponent<LabelData>(LabelData.Key);

            if (cLt != null)
            {
                mySCX.setValue(cLt.getScaleX(), false);
                mySCY.setValue(cLt.getScaleY(), false);

                // UpdateDelegate runs only after both spins hold the label's current scales.
                if (cLt.UpdateDelegate != null)
                {
                    cLt.UpdateDelegate();
                }

                return true;
            }
            else
            {
                // false reports that the entity has no LabelData; the spins keep their previous
                // values.
                return false;
            }
        }

    }
}
