/*
 * Spin control for the layer of the single selected entity, with its fold state stored under
 * LayerComponent. Changing the value makes that layer active and moves the entity into it. It then
 * copies the layer's frozen and visible flags onto the entity and updates the z-order. Refresh
 * copies the entity's current layer index into the spin control and returns false when the entity
 * has no LayerData.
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
using Events;
using LevelLayers;

namespace ControlFlowNodes
{
    public class LayerComponent : FoldableComponent 
    {
        private static readonly Str myPanelNid = Str.create("Data/windows/EditorLayerComponentPanel");

        private NISpinControl myLayerSpinControl;

        protected override void onCreated()
        {
            componentName = "LayerComponent";

            windowObject = GameContext.Ui.createAsControl<UIWindowBaseObject>(componentName);
            windowObject.loadFromFile(myPanelNid);

            addChild(windowObject);

            base.onCreated();

            myLayerSpinControl = getChildByName<NISpinControl>("LayerSpinControl");
            // Layers count from 0, so with 8 layers the maximum value is 7.
            myLayerSpinControl.setMaxValue(GameRules.getLayerCount() - 1, true);
            myLayerSpinControl.setOnValueChangeDelegate(
                delegate(float val)
                {
                    // The spin value is a float and is truncated to a layer index, e.g. 2.0
                    // becomes layer 2.
                    int i_value = (int)val;
                    EditablePart e = SelectionSet.GetSingle();
                    if (e == null)
                    {
                        return;
                    }
                    LayerManager.SetActiveLayer(i_value, true);
                    // The level object is used as an EELevelObject with no type check.
                    EELevelObject elo = LevelObject.getLevelObject() as EELevelObject;
                    elo.changeEntityLayer(i_value, e);
                    LayerManager.SetEntityFrozen(e, LayerManager.IsLayerFrozen(i_value));
                    LayerManager.SetEntityVisible(e, LayerManager.IsLayerVisible(i_value));
                    elo.updateZOrder();
                }
            );
        }

        public bool Refresh(EntityBase i_entity)
        {
            // A folded panel skips the update but still returns true, even for an entity without
            // LayerData.
            if (IsFolded())
            {
                return true;
            }

            LayerData cLayerIndex = i_entity.getComponent<LayerData>(LayerData.Key);

            if (cLayerIndex != null)
            {
                myLayerSpinControl.setValue(cLayerIndex.myLayerIndex, false);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
