using System.Collections.Generic;
using UnityEngine;

using ni.animation.mesh;
using ni.events;
using ni.exception;
using ni.game;
using ni.game.LevelObject;
using ni.game.text;
using ni.geometry;
using ni.settings;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils;
using ni.game.based;
using ni.dump;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.sound;
using ni.game.spots;
using ni.game.ws;
using ni.game.controllers;
using ni.mgmt;
using ni.protocols;

using ni.game.based.ui.minitab;

using App.Locking;
using BehaviourTree;
using Components;
using Events;

namespace LevelLayers
{
    /// <summary>
    /// Static helpers that give editor entities their selection visuals and input hooks. Most act
    /// on two possible views of an entity, the shape model of a ButtonComponent and the object
    /// behind an EntityObjectLink, and handle whichever is present. Dot spots are made through a
    /// SpotBuilder, and the selector is a child Spot named selector on the shape model. The
    /// animator's hotzone parts are shown at half alpha while the ShowHotzoneCheckbox preference is
    /// on. SelectionSet calls SetSelectorVisible and SetHotzoneAlpha as entities enter and leave
    /// the selection.
    /// </summary>
    public static class SelectionVisuals
    {
        public static void SetHoverEnabled(EntityBase item, bool i_selected)
        {
            ButtonComponent shapeCtrl = item.getComponent<ButtonComponent>(ButtonComponent.Key);
            if (shapeCtrl != null)
            {
                // An existing hover collider is toggled. A missing one is created only when
                // enabling, so disabling never adds a collider.
                Collider c = shapeCtrl.myShapeModel.getHoverCollider();
                if (c != null)
                {
                    c.enabled = i_selected;
                }
                else
                {
                    if (i_selected)
                    {
                        shapeCtrl.myShapeModel.addCollider();
                    }
                }
            }

            // The two views are handled independently, so an entity that has both gets both
            // updated.
            EntityObjectLink tilesCtrl = item.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            if (tilesCtrl != null)
            {
                BaseObject dotView = tilesCtrl.getObject();
                Collider c = dotView.getHoverCollider();
                if (c != null)
                {
                    c.enabled = i_selected;
                }
                else
                {
                    if (i_selected)
                    {
                        dotView.addCollider(null);
                    }
                }
            }
        }

        /// <summary>
        /// Parents the spot to each view that exists: the shape model, the linked object, or both
        /// in that order.
        /// </summary>
        public static void AttachSpot(EntityBase item, Spot i_spot)
        {
            ButtonComponent shapeCtrl = item.getComponent<ButtonComponent>(ButtonComponent.Key);
            if (shapeCtrl != null)
            {
                shapeCtrl.myShapeModel.addChild(i_spot);
            }

            EntityObjectLink tilesCtrl = item.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            if (tilesCtrl != null)
            {
                tilesCtrl.getObject().addChild(i_spot);
            }
        }

        /// <summary>
        /// Wires click, drag-and-drop and hover callbacks onto whichever views exist and turns
        /// drag-and-drop on for them.
        /// </summary>
        public static void ConfigureListeners(EntityBase item,
            ActionCallback i_onClick, ActionCallback i_onDragStart, DragDropHelper.DragDelegate i_ddDelegate, ActionCallback i_ondrop,
            ActionCallback i_onEnter, ActionCallback i_onLeave)
        {
            ButtonComponent shapeCtrl = item.getComponent<ButtonComponent>(ButtonComponent.Key);
            if (shapeCtrl != null)
            {
                // The shape model takes the click through a delegate field, while the linked
                // object takes it through setLBClickListener; the hover callbacks go through add
                // methods on both.
                shapeCtrl.myShapeModel.myClickDelegate = i_onClick;
                shapeCtrl.myShapeModel.setDDListeners(i_onDragStart, i_ddDelegate, i_ondrop);
                shapeCtrl.myShapeModel.addOnHoverEnterDelegate(i_onEnter);
                shapeCtrl.myShapeModel.addOnHoverLeaveDelegate(i_onLeave);
                shapeCtrl.myShapeModel.enableDD(true);
            }

            EntityObjectLink tilesCtrl = item.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            if (tilesCtrl != null)
            {
                BaseObject tilesCtrlView = tilesCtrl.getObject();
                tilesCtrlView.setLBClickListener(i_onClick);
                tilesCtrlView.setDDListeners(i_onDragStart, i_ddDelegate, i_ondrop);
                tilesCtrlView.enableDD(true);
                tilesCtrlView.addOnHoverEnterDelegate(i_onEnter);
                tilesCtrlView.addOnHoverLeaveDelegate(i_onLeave);
            }
        }

        /// <summary>
        /// Destroys existing spots from last to first before clearing, then adds one spot per dot.
        /// With no painter there are no spots, and nothing is done.
        /// </summary>
        public static void RebuildSpots(EntityBase i_entity, SpotBuilder i_painter)
        {
            var dotsList = i_entity.getComponent<DotComponent>(DotComponent.Key);
            if (dotsList != null && i_painter != null)
            {
                FixedSizeList<Spot> mySpots = i_painter.getDotSpots();
                for (int i = mySpots.size() - 1; i >= 0; --i)
                {
                    mySpots.get(i).destroy();
                }
                // The builder's spot list is emptied before new spots are added, so only spots for
                // the current dots remain.
                mySpots.clear();

                if (i_painter != null)
                {
                    i_painter.stopBlink();
                }

                DotList<Dot> dots = dotsList.getDots();

                for (int i = 0; i < dots.size(); ++i)
                {
                    // The builder is also passed as the last argument, and one spot is requested
                    // per dot in DotList order.
                    i_painter.addSpotForDot(i_entity, dots.get(i), i_painter);
                }
            }
        }

        /// <summary>
        /// Adds a spot for each dot when showing. When hiding, destroys all of the painter's spots,
        /// including spots belonging to other entities. With no painter there are no spots, and
        /// nothing is done.
        /// </summary>
        public static void SetDotsShown(EntityBase i_entity, bool i_add, SpotBuilder i_painter)
        {
            var dotsList = i_entity.getComponent<DotComponent>(DotComponent.Key);
            if (dotsList != null && i_painter != null)
            {
                var dotsData = dotsList.getDots();

                if (i_add)
                {
                    // Unlike RebuildSpots, showing does not clear the builder's existing spots
                    // first.
                    for (int i = 0; i < dotsData.size(); ++i)
                    {
                        i_painter.addSpotForDot(i_entity, dotsData.get(i), i_painter);
                    }
                }
                else
                {
                    var mySpots = i_painter.getDotSpots();
                    for (int i = mySpots.size() - 1; i >= 0; --i)
                    {
                        mySpots.get(i).destroy();
                    }
                    mySpots.clear();

                    if (i_painter != null)
                    {
                        i_painter.stopBlink();
                    }
                }
            }
        }

        public static void SetHotzoneAlpha(EditablePart selected, bool on)
        {
            // Turning on needs the ShowHotzoneCheckbox preference, but turning off always runs, so
            // hotzones are hidden even if the preference changed while they were shown.
            if (!on || Preferences.getBool("ShowHotzoneCheckbox", false))
            {
                AnimationComponent animCtrl = selected.getComponent<AnimationComponent>(AnimationComponent.Key);
                if (animCtrl != null && animCtrl.getAnimator() != null)
                {
                    List<SequencePart> modelImageParts = animCtrl.getAnimator().getParts();

                    for (int i = 0; i < modelImageParts.Count; ++i)
                    {
                        // Only parts of type hotzone change: alpha 0.5 when on, 0 when off, and
                        // the shader is updated after each change.
                        if (modelImageParts[i].mySequencePart.PartType == PartTypeEnum.hotzone)
                        {
                            if (on)
                            {
                                modelImageParts[i].mySequencePart.rendererHolder.setAlpha(0.5f);
                            }
                            else
                            {
                                modelImageParts[i].mySequencePart.rendererHolder.setAlpha(0.0f);
                            }
                            modelImageParts[i].mySequencePart.rendererHolder.updateShader();
                        }
                    }
                }
            }
        }

        public static void SetSelectorVisible(EntityBase i_entity, bool i_visible, SpotBuilder i_painter)
        {
            ButtonComponent shapeCtrl = i_entity.getComponent<ButtonComponent>(ButtonComponent.Key);
            if (shapeCtrl != null)
            {
                // Showing creates a new selector Spot each time; hiding destroys the child found
                // under the name selector, if there is one.
                if (i_visible)
                {
                    Spot selSpot = BaseObject.createObject<Spot>();
                    selSpot.name = "selector";
                    selSpot.setup(0.26f, false);
                    selSpot.setType((int)ni.game.spots.Dot.DotType.hover_selector);

                    shapeCtrl.myShapeModel.addChild(selSpot);

                    // Set after addChild, so the position is relative to the shape model and sits
                    // 0.001 off its plane.
                    selSpot.transform.localPosition = new Vector3(0f, 0f, 0.001f);
                }
                else
                {
                    Spot selSpot = shapeCtrl.myShapeModel.getChildByName<Spot>("selector");

                    if (selSpot != null)
                    {
                        selSpot.destroy();
                    }
                }

                // With both a ButtonComponent and a builder, the dots are shown or hidden here and
                // the method returns before the animation check below.
                if (i_painter != null)
                {
                    SetDotsShown(i_entity, i_visible, i_painter);
                    return;
                }
            }

            // Otherwise, an entity with an AnimationComponent gets its dots updated, which does
            // nothing when the builder is null.
            if (i_entity.getComponent<AnimationComponent>(AnimationComponent.Key) != null)
            {
                SetDotsShown(i_entity, i_visible, i_painter);
            }
        }

        /// <summary>
        /// Clones the entity, enables hover on the clone, and places it at the source's X and Y
        /// plus the offset, which defaults to zero. Example: source at (10, 5) with offset (2, -1)
        /// gives (12, 4). Both entities must have an EntityObjectLink.
        /// </summary>
        public static EditablePart CloneAtOffset(EditablePart selected, Vector2 i_offset = default(Vector2))
        {
            var newSelEnt = EntityUtils.cloneEntity(selected);

            SetHoverEnabled(newSelEnt, true);

            EntityObjectLink oldSelPos = selected.getComponent<EntityObjectLink>(EntityObjectLink.Key);

            EntityObjectLink newSelPos = newSelEnt.getComponent<EntityObjectLink>(EntityObjectLink.Key);

            newSelPos.X = oldSelPos.X + i_offset.x;
            newSelPos.Y = oldSelPos.Y + i_offset.y;

            return newSelEnt;
        }
    }
}
