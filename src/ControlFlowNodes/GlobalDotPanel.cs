/*
 * Editor panel for one dot: it can lock the dot's movement, switch it between global and local,
 * and reset its position. Bind replaces the listeners on each checkbox and button with closures
 * over the given dot, so only the most recently bound dot is edited. It must be called again
 * whenever the selected dot changes. The global label is also refreshed on DotMovedEvent, but only
 * in edit mode and when isActiveDeeply is true.
 */
using A;
using System;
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

namespace ControlFlowNodes
{
    public class GlobalDotPanel : FoldableComponent 
    {
        private static readonly Str myPanelNid = Str.create("Data/windows/EditorGlobalDotPanel");

        private NICheckbox myLockDotMoveCheckBox;
        private NICheckbox myMakeGlobalCheckBox;
        private TextObjectTMP myGlobalLabel;
        private TextObjectTMP myGlobalDataLabel;
        private NIButton myResetButton;
        private NIButton myResetZeroButton;

        protected override void onCreated()
        {
            windowObject = GameContext.Ui.createAsControl<UIWindowBaseObject>("GlobalDotPanel");
            windowObject.loadFromFile(myPanelNid);

            addChild(windowObject);

            myLockDotMoveCheckBox = getChildByName<NICheckbox>("LockDotMovingCheckbox");

            myMakeGlobalCheckBox = getChildByName<NICheckbox>("GlobalDotCheckbox");
            myGlobalLabel = getChildByName<TextObjectTMP>("GlobalDotLabel");
            myGlobalDataLabel = getChildByName<TextObjectTMP>("GlobalDotData");

            myResetButton = getChildByName<NIButton>("ResetGlobalButton");
            myResetZeroButton = getChildByName<NIButton>("ResetZeroButton");

            listenEvents<DotMovedEvent>(onDotMoved);
        }

        public void Bind(Dot i_dot)
        {
            // The lock checkbox is looked up by name and skipped when the loaded window has none.
            if (myLockDotMoveCheckBox != null)
            {
                myLockDotMoveCheckBox.setChecked(LevelEditor.IsDotLocked(i_dot));
                // Old listeners are removed first; otherwise every Bind would add another closure,
                // and one click would act on every dot bound before.
                myLockDotMoveCheckBox.removeAllListeners();
                myLockDotMoveCheckBox.addListener(
                    delegate(NIButtonBase b)
                    {
                        LevelEditor.SetDotLocked(i_dot, myLockDotMoveCheckBox.isChecked());
                        // After locking or unlocking, offset possibility is switched off for this
                        // dot.
                        DotComponent.setOffsetPossibilityForDot(i_dot, false);
                    }
                );
            }

            if (myMakeGlobalCheckBox != null)
            {
                myMakeGlobalCheckBox.setChecked(DotComponent.isGlobalDot(i_dot));
                myMakeGlobalCheckBox.removeAllListeners();
                myMakeGlobalCheckBox.addListener(
                    delegate(NIButtonBase b)
                    {
                        // The checkbox is read after the click has toggled it, so checked means
                        // the user has just made the dot global.
                        if (myMakeGlobalCheckBox.isChecked()) // сделать глобальным
                        {
                            DotComponent.makeGlobal(i_dot);
                            i_dot.myIsLocalDot = false;
                            DotComponent.updateGlobalDot(i_dot);
                        }
                        else // сделать локальным
                        {
                            DotComponent.makeLocal(i_dot);
                            i_dot.myIsLocalDot = true;
                            DotComponent.makeLocalDot(i_dot);
                        }

                        // After the mode changes, the spot is repositioned for the single selected
                        // entity, and the reset button is enabled only for a global dot.
                        // DotComponent listeners and the editor window are then notified, and the
                        // spot colour is updated.
                        SceneUtil.getLevelEditor().UpdateSpotPosition(SelectionSet.GetSingle(), i_dot);
                        myResetButton.setEnabled(myMakeGlobalCheckBox.isChecked());


                        DotComponent.notifyAllListeners();

                        LevelEditor.editorWindow.notifyDataChangeOnAnyDot();

                        SceneUtil.getLevelEditor().updateSpotForDotColor(i_dot);
                    }
                );

                myResetButton.removeAllListeners();
                myResetButton.addListener(
                    delegate (NIButtonBase b)
                    {
                        EditablePart d = SelectionSet.GetSingle();
                        if (d != null)
                        {
                            // Reset copies position and angle from the DotComponent dot with the
                            // same id; if there is no such dot, nothing changes.
                            var cDot = DotComponent.getDot(i_dot.myId);
                            if (cDot != null)
                            {
                                i_dot.myPosition = cDot.myPosition;
                                i_dot.myAngle = cDot.myAngle;

                                SceneUtil.getLevelEditor().UpdateSpotPosition(d, i_dot);

                                SceneUtil.getLevelEditor().updateSpotForDotColor(i_dot);

                                SceneUtil.getLevelEditor().updateSelectedDotPosition();
                            }
                        }
                    }
                );

                myResetZeroButton.removeAllListeners();
                myResetZeroButton.addListener(
                    delegate (NIButtonBase b)
                    {
                        EditablePart d = SelectionSet.GetSingle();
                        if (d != null)
                        {
                            // Reset-to-zero moves the dot to the origin with angle 0; like Reset,
                            // it acts only while exactly one entity is selected.
                            i_dot.myPosition = Vector3.zero;
                            i_dot.myAngle = 0;

                            SceneUtil.getLevelEditor().UpdateSpotPosition(d, i_dot);

                            SceneUtil.getLevelEditor().updateSpotForDotColor(i_dot);

                            SceneUtil.getLevelEditor().updateSelectedDotPosition();
                        }
                    }   
                );
            }

            // The label, data text and reset button are refreshed on every Bind, whichever
            // controls were found.
            updateGlobalLabel(i_dot);

            // The data label shows the dot's data only for a global dot and is empty otherwise.
            myGlobalDataLabel.setTextAsIs(DotComponent.isGlobalDot(i_dot) ? i_dot.myData.String : string.Empty);

            // The reset button is both shown and enabled only for a global dot.
            myResetButton.setActive(DotComponent.isGlobalDot(i_dot));
            myResetButton.setEnabled(DotComponent.isGlobalDot(i_dot));
        }

        private void updateGlobalLabel(Dot i_dot)
        {
            if (DotComponent.isMovedGlobalDot(i_dot))
            {
                myGlobalLabel.setTextAsIs("Global dot (moved)");
            }
            else
            {
                myGlobalLabel.setTextAsIs("Global dot");
            }
        }

        private void onDotMoved(DotMovedEvent de)
        {
            if (! GameContext.isEditMode() || ! isActiveDeeply())
            {
                return;
            }

            // Only the label follows a move; the checkboxes and data label keep the values set by
            // Bind.
            updateGlobalLabel(de.dot);
        }
    }
}
