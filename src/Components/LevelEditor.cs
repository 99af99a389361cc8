/*
 * Runs the in-game level editor: it turns keys, mouse clicks, rubber-band boxes and entity drags
 * into edits on the current EELevelObject, which it reaches through LevelObject.getLevelObject()
 * and SceneUtil.getLevelEditor(). Shortcuts, the clipboard, the editor window and the undo history
 * are static, so they outlive any one editor instance and act on whichever editor SceneUtil
 * returns. Most edits end with SaveSnapshot, which writes the level as JSON to a numbered folder
 * under editor/tempLevel. Undo and Redo reload one of those folders asynchronously, then call
 * ApplyEditMode from a one-shot LevelLoadedEvent listener to wire dragging onto the new entities.
 * Dots on entities get Spot handles named by dot id, and the code looks them up by that name to
 * select, recolour, move or remove them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using A;
using App.Locking;
using BehaviourTree;
using ComponentStack;
using Events;
using LevelLayers;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.spots;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.ui.borders;
using ni.ui.dragdrop;
using ni.ui.shortcuts;
using ni.utils.debug.gizmos;
using ni.utils.str;
using UnityEngine;

namespace Components
{
    public class LevelEditor : EditorBase, ISelectionListener
    {
        /// <summary>
        /// Shared by every editor instance and created once, in the edit-mode branch of
        /// ApplyEditMode. Most handlers below dereference it without a check, so they rely on
        /// ApplyEditMode having run first.
        /// </summary>
        public static LevelEditorWindow editorWindow;
        /// <summary>
        /// Assigned in ApplyEditMode from the component on the editor window; that component is
        /// added if the window lacks one.
        /// </summary>
        public static RubberBand rubberBand;
        /// <summary>
        /// While true, the shortcut conditions, the dot-selection listener, OnMouseClick and
        /// OnRubberBandSelection all return without acting.
        /// </summary>
        public static bool IsBusy = false;

        /// <summary>
        /// Holds one Spot per dot that is visible in the editor. Each spot's name is its dot's id
        /// as a string, and FindSpot, RemoveSpot and SelectDot find spots by a linear search on
        /// that name.
        /// </summary>
        private readonly FixedSizeList<Spot> spots = new FixedSizeList<Spot>(8);
        /// <summary>
        /// Used to sort each layer's entity list before updateZOrder, during a drag and for Ctrl+O
        /// and Alt+O.
        /// </summary>
        private static readonly YOrderComparer<EditablePart> yOrderComparer = new YOrderComparer<EditablePart>();
        /// <summary>
        /// Holds entities that CopySelection took out of the level and parked inactive under the
        /// clipboard holder. PasteClipboard clones from these entries and leaves them in place, so
        /// one copy can be pasted many times.
        /// </summary>
        private static readonly FixedSizeList<EditablePart> clipboard = new FixedSizeList<EditablePart>(8);

        /// <summary>
        /// Identifiers of shortcut actions; they are kept in fields because RegisterShortcuts uses
        /// them to register the zoom and reset actions.
        /// </summary>
        private static readonly Str zoomOutShortcut = Str.create("camera.zoom.out");
        private static readonly Str zoomInShortcut = Str.create("camera.zoom.in");
        private static readonly Str resetPositionShortcut = Str.create("editor.original.level.position");

        /// <summary>
        /// Guards RegisterShortcuts so that building a second LevelEditor does not register every
        /// shortcut again. The registered lambdas reach the editor through
        /// SceneUtil.getLevelEditor() rather than capturing an instance for that reason.
        /// </summary>
        private static bool shortcutsRegistered = false;

        /// <summary>
        /// The position in this array is the layer number: HandleEditKey matches the pressed key
        /// against each entry, so Alpha3 activates layer 3.
        /// </summary>
        private static readonly KeyCode[] digits = new KeyCode[10]
        {
            KeyCode.Alpha0,
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9
        };

        /// <summary>
        /// Number of the next snapshot folder. It only grows during the process, so a snapshot
        /// taken after an undo gets a new number instead of reusing the undone one.
        /// </summary>
        private static int snapshotIndex = 0;
        /// <summary>
        /// Snapshot folder numbers in the order they were saved; the last entry is the state
        /// currently shown. Undo removes the last entry and loads the one before it.
        /// </summary>
        private static readonly List<int> undoStack = new List<int>();
        /// <summary>
        /// Undone folder numbers, most recently undone first, because Undo inserts at index 0 and
        /// Redo takes index 0. SaveSnapshot clears it, so any new edit drops the redo branch.
        /// </summary>
        private static readonly List<int> redoStack = new List<int>();

        /// <summary>
        /// Created on first request in SetGuideModelVisible and reused after that.
        /// </summary>
        private MeshAnimator guideModel;
        private BorderTiled border;
        /// <summary>
        /// Set by the DotSelectedEvent listener in the constructor; cleared by ClearSelectedDot,
        /// which runs on every selection change.
        /// </summary>
        public Dot selectedDot;

        //Объект, в котором содержится клонированные элементы в редакторе
        private static BaseObject clipboardHolder;

        /// <summary>
        /// Set by SaveSnapshot to its argument and by the spot drop handler; SaveLevel clears it.
        /// </summary>
        private bool modified;
        private bool pending;
        /// <summary>
        /// The most recent highlight job; ScheduleNearestSpotHighlight destroys it before
        /// scheduling a new one, so at most one job is pending.
        /// </summary>
        private RunnerJob nearestSpotJob;
        /// <summary>
        /// True from the Alt-drag clone until the drop. While true, the drag delegate treats its
        /// delta as a running total since the drag began and turns it into a per-call step.
        /// </summary>
        private bool isCloneDragging;
        /// <summary>
        /// Set while an entity is being dragged; SelectDot ignores dot clicks while it is true.
        /// </summary>
        private bool isDragging;

        /// <summary>
        /// When false, Ctrl+S opens an error window instead of saving and SaveLevel returns early.
        /// ApplyEditMode sets it back to true.
        /// </summary>
        public bool canSave = true;
        /// <summary>
        /// Uniform scale of the level object. Drag deltas and placement points are divided by it to
        /// turn world distances into level-local ones.
        /// </summary>
        private float zoom = 1f;
        /// <summary>
        /// The running total of the drag delta already applied during a clone drag; it is reset to
        /// zero when the clone is made.
        /// </summary>
        private Vector3 lastDragOffset = Vector3.zero;

        /// <summary>
        /// Registers every global editor shortcut, once per process. Each action resolves the
        /// editor through SceneUtil.getLevelEditor() when it runs, so it works on whichever editor
        /// is current at that moment.
        /// </summary>
        private static void RegisterShortcuts()
        {
            if (shortcutsRegistered)
                return;

            shortcutsRegistered = true;

            // Selection changes come in through this event and go to the static
            // OnSelectionChanged, which also reads the current editor through SceneUtil.
            GameContext.EventBus.registerListener<SelectionChangedEvent>(evt => OnSelectionChanged(evt.IsSelected));
            // Shared guard for the selection shortcuts: it fails while the editor is busy, while
            // the game is paused, outside edit mode, or when nothing is selected.
            Condition canEditSelection = () =>
            {
                if (IsBusy || GameContext.IsPaused || !GameContext.isEditMode())
                    return false;

                if (SelectionSet.GetCount() == 0)
                    return false;

                return true;
            };

            // The four clone shortcuts copy the selection 0.1 units in the arrow's direction, make
            // the copies the new selection and save a snapshot. This combination of flag arguments
            // keeps them apart from the move shortcuts on the same arrow keys.
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.clone.left"), false, true, false, () => SceneUtil.getLevelEditor().CloneSelection(new Vector2(-0.1f, 0f), true, true), canEditSelection, false, null));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.clone.right"), false, true, false, () => SceneUtil.getLevelEditor().CloneSelection(new Vector2(0.1f, 0f), true, true), canEditSelection, false, null));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.clone.up"), false, true, false, () => SceneUtil.getLevelEditor().CloneSelection(new Vector2(0f, 0.1f), true, true), canEditSelection, false, null));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.clone.down"), false, true, false, () => SceneUtil.getLevelEditor().CloneSelection(new Vector2(0f, -0.1f), true, true), canEditSelection, false, null));
            // Fast moves pass fast=true, and MoveEntity multiplies the 0.01 step by ten, so each
            // press moves the entity 0.1 level-local units. The trailing delegate saves the
            // snapshot; the move itself does not.
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.shift.left"), false, false, true, () =>
            {
                // Only the entity that SelectionSet.GetSingle returns is moved, not the whole
                // selection.
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, true, -0.01f, 0f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.shift.right"), false, false, true, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, true, 0.01f, 0f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.shift.up"), false, false, true, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, true, 0f, 0.01f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.shift.down"), false, false, true, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, true, 0f, -0.01f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            // Plain arrow moves step 0.01 units; as with the fast moves, the trailing delegate
            // records the snapshot.
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.LeftArrow, Str.create("editor.move.left"), false, false, false, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, false, -0.01f, 0f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.RightArrow, Str.create("editor.move.right"), false, false, false, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, false, 0.01f, 0f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.UpArrow, Str.create("editor.move.up"), false, false, false, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, false, 0f, 0.01f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.DownArrow, Str.create("editor.move.down"), false, false, false, () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                SceneUtil.getLevelEditor().MoveEntity(selectedEntity, false, 0f, -0.01f);
                editorWindow.updateTransformProperty();
            }, canEditSelection, true, () => SceneUtil.getLevelEditor().SaveSnapshot(true)));
            // Swaps the whole active layer with the one below and moves the active index along
            // with it, so the same content stays active. For example, with layer 3 active, layers
            // 3 and 2 are swapped and layer 2 becomes active. This only works in the Decorations
            // category and when the active layer is above 0.
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.swaplayer.down"), () =>
            {
                if (editorWindow.getCategory() == SelectedObjectCategory.Decorations)
                {
                    EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                    int layerIndex = LayerManager.GetActiveLayer();
                    if (layerIndex > 0)
                    {
                        levelObject.swapLayers(layerIndex, layerIndex - 1);
                        // The z-order is refreshed both before the snapshot and again after it, so
                        // the saved state and the final display follow the swapped layers.
                        levelObject.updateZOrder();
                        LayerManager.SetActiveLayer(layerIndex - 1, true);
                        SceneUtil.getLevelEditor().SaveSnapshot(true);
                        levelObject.updateZOrder();
                    }
                }
            }, () => SceneUtil.getLevelEditor() != null, false);
            // Copies the selection into a list when the key is pressed, so later selection changes
            // do not alter what is saved. The list goes to SaveComposite under the name typed into
            // the dialog.
            GameContext.Shortcuts.registerShortcutAction(Str.create("part.add"), () =>
            {
                List<EditablePart> parts = new List<EditablePart>(10);
                parts.AddRange(SelectionSet.ToList());
                // No dialog opens for an empty selection or for one with more than ten parts.
                if (parts.Count == 0 || parts.Count > 10)
                    return;

                EditBoxConfirmationWindow nameWindow = GameContext.Ui.openWindowWithFog<EditBoxConfirmationWindow>(Str.create("Data/Windows/ConfirmationWithField"), WindowType.System, null);
                nameWindow.setFirstText("Имя нового объекта");
                nameWindow.setActionButtonText("%YES_BTN%");
                nameWindow.setCancelButtonText("%NO_BTN%");
                // Runs only when the dialog's action button is pressed; it saves the composite and
                // then destroys the window.
                nameWindow.setActionDelegate(() =>
                {
                    string objectName = nameWindow.getTextFieldValue();
                    SceneUtil.getLevelEditor().SaveComposite(parts, objectName);
                    nameWindow.destroy();
                });
            }, null, false);
            // Mirror of the swap-down action. The active layer must be below the last index,
            // GameRules.getLayerCount() - 1, for a layer above it to exist.
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.swaplayer.up"), () =>
            {
                if (editorWindow.getCategory() == SelectedObjectCategory.Decorations)
                {
                    EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                    int layerIndex = LayerManager.GetActiveLayer();
                    if (layerIndex < GameRules.getLayerCount() - 1)
                    {
                        levelObject.swapLayers(layerIndex, layerIndex + 1);
                        levelObject.updateZOrder();
                        LayerManager.SetActiveLayer(layerIndex + 1, true);
                        SceneUtil.getLevelEditor().SaveSnapshot(true);
                        levelObject.updateZOrder();
                    }
                }
            }, () => SceneUtil.getLevelEditor() != null, false);
            // Saves the level file, leaves edit mode (which destroys this editor) and then
            // restarts the level through the boot object.
            GameContext.Shortcuts.registerShortcutAction(Str.create("save.level"), () =>
            {
                SceneUtil.getLevelEditor().SaveLevel(null);
                SceneUtil.getLevelEditor().ExitEditor();
                GameContext.getBoot().replayLevel();
            }, () => SceneUtil.getLevelEditor() != null, false);
            // Moves the single selected entity one step within its layer, saves a snapshot and
            // refreshes the z-order. The down-in-layer action below works the same way in the
            // other direction.
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.move.upinlayer"), () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                levelObject.moveEntityUpOnLayer(selectedEntity);
                SceneUtil.getLevelEditor().SaveSnapshot(true);
                levelObject.updateZOrder();
            }, canEditSelection, false);
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.move.downinlayer"), () =>
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                levelObject.moveEntityDownOnLayer(selectedEntity);
                SceneUtil.getLevelEditor().SaveSnapshot(true);
                levelObject.updateZOrder();
            }, canEditSelection, false);
            // Resets the zoom to 1 and moves the level back to x = 0, y = 0, keeping its z value.
            GameContext.Shortcuts.registerShortcutAction(resetPositionShortcut, () =>
            {
                SceneUtil.getLevelEditor().zoom = 1f;
                LevelObject.getLevelObject().transform.localScale = new Vector3(SceneUtil.getLevelEditor().zoom, SceneUtil.getLevelEditor().zoom, 1f);
                LevelObject.getLevelObject().transform.localPosition = new Vector3(0f, 0f, LevelObject.getLevelObject().transform.localPosition.z);
            }, () => GameContext.isEditMode() && SceneUtil.getLevelEditor() != null && !IsBusy, true);
            // Steps the zoom down by 0.05 with a floor of 0.05: a zoom of 0.08 drops to 0.03 and
            // is clamped to 0.05. The graph is rebuilt in a job scheduled with delay 0 after the
            // scale changes.
            GameContext.Shortcuts.registerShortcutAction(zoomOutShortcut, () =>
            {
                SceneUtil.getLevelEditor().zoom -= 0.05f;
                if (SceneUtil.getLevelEditor().zoom < 0.05f)
                    SceneUtil.getLevelEditor().zoom = 0.05f;

                LevelObject.getLevelObject().transform.localScale = new Vector3(SceneUtil.getLevelEditor().zoom, SceneUtil.getLevelEditor().zoom, 1f);
                GameContext.Jobs.invokeLater(0, () => ((EELevelObject) LevelObject.getLevelObject()).buildGraph(), "BuildGraphJob", false, 0);
            }, () => GameContext.isEditMode() && SceneUtil.getLevelEditor() != null && !IsBusy, true);
            // Steps the zoom up by 0.05 with no upper limit, then rebuilds the graph in a job the
            // same way.
            GameContext.Shortcuts.registerShortcutAction(zoomInShortcut, () =>
            {
                SceneUtil.getLevelEditor().zoom += 0.05f;
                LevelObject.getLevelObject().transform.localScale = new Vector3(SceneUtil.getLevelEditor().zoom, SceneUtil.getLevelEditor().zoom, 1f);
                GameContext.Jobs.invokeLater(0, () => ((EELevelObject) LevelObject.getLevelObject()).buildGraph(), "BuildGraphJob", false, 0);
            }, () => GameContext.isEditMode() && SceneUtil.getLevelEditor() != null && !IsBusy, true);
        }

        /// <summary>
        /// Sets up the per-instance listeners and resets the layers; RegisterShortcuts does nothing
        /// after the first editor.
        /// </summary>
        public LevelEditor() : base(null)
        {
            // Declared before the lambda and set to null so the lambda can capture the variable
            // and unlisten through it once registration has assigned it.
            IListenerHolder levelLoadedListener = null;

            RegisterShortcuts();

            IListenerHolder mouseClickListener = GameContext.EventBus.registerListener<MouseClickEvent>(OnMouseClick);

            LayerManager.ResetLayers();

            // One-shot listener: it removes itself on the first LevelLoadedEvent, then shows or
            // hides the guide model according to the ShowTechnicalUI preference, which defaults to
            // true.
            levelLoadedListener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
            {
                levelLoadedListener.unlisten();
                SceneUtil.getLevelEditor()?.SetGuideModelVisible(Preferences.getBool("ShowTechnicalUI", true));
            });
            IListenerHolder rubberBandListener = GameContext.EventBus.registerListener<RubberBandSelectionEvent>(OnRubberBandSelection);
            // Handles both SelectDot and outside senders. It stores the dot on the current editor
            // and switches the window to the Selection category so the dot's properties appear.
            IListenerHolder dotSelectedListener = GameContext.EventBus.registerListener<DotSelectedEvent>(evt =>
            {
                if (!GameContext.isEditMode() || IsBusy)
                    return;

                SceneUtil.getLevelEditor().selectedDot = evt.dot;
                editorWindow.setCategory(SelectedObjectCategory.Selection);
                editorWindow.refreshProperties();
            });
            // Gives the base a hook that unlistens the three lasting listeners. The level-loaded
            // listener is left out because it removes itself when it fires.
            addHandler(new HookHandler(() =>
            {
                dotSelectedListener.unlisten();
                rubberBandListener.unlisten();
                mouseClickListener.unlisten();
            }), null);
        }

        public bool IsModified
        {
            get
            {
                return this.modified;
            }

            set
            {
                this.modified = value;
            }
        }

        public bool IsPending
        {
            get
            {
                return this.pending;
            }

            set
            {
                this.pending = value;
            }
        }

        /// <summary>
        /// Makes the guide model on first request: it is loaded from the editor model resource,
        /// drawn at alpha 0.3 and parented to the level at z = -300. After that the call only
        /// toggles the model's active state. A hide request made before any model exists does
        /// nothing.
        /// </summary>
        public void SetGuideModelVisible(bool visible)
        {
            if (visible && this.guideModel == null)
            {
                this.guideModel = (MeshAnimator) AnimatorRegistry.createFromResource(GameRules.getEditorModelName(), false, false, false);
                this.guideModel.rendererHolder.setAlpha(0.3f);
                this.guideModel.rendererHolder.updateShader();
                this.guideModel.setSequence(0, SequenceSwitchType.Normal);
                LevelObject.getLevelObject().addChild(this.guideModel, default(Vector3), false);
                this.guideModel.transform.localPosition = new Vector3(0f, 0f, -300f);
            }

            // The isAlive check skips a model whose object is no longer alive.
            if (this.guideModel != null && this.guideModel.isAlive())
                this.guideModel.setActive(visible);
        }

        /// <summary>
        /// Makes the border on first show, using the border texture and radii from GameRules, and
        /// parents it to the level at z = -300. Hiding keeps the object so it can be shown again.
        /// </summary>
        public void SetBorderVisible(bool visible)
        {
            if (visible)
            {
                if (this.border == null)
                {
                    this.border = BaseObject.createObject<BorderTiled>(null, false);
                    this.border.name = "EditorBorder";
                    LevelObject.getLevelObject().addChild(this.border, new Vector3(0f, 0f, -300f), false);
                    this.border.initialize(GameRules.getBorderTexture(), GameRules.getBorderRadius(), GameRules.getBorderParallaxRadius());
                }

                this.border.show();
                return;
            }

            if (this.border != null)
                this.border.hide();
        }

        /// <summary>
        /// Creates the parent object for parked clipboard entities on first use and passes it to
        /// GameContext.keepAlive. Later calls return the same object.
        /// </summary>
        private static BaseObject GetClipboardHolder()
        {
            if (clipboardHolder == null)
            {
                clipboardHolder = BaseObject.createObject<BaseObject>(null, true);
                clipboardHolder.name = "LevelEditorClipboardHolder";
                GameContext.keepAlive(clipboardHolder);
            }

            return clipboardHolder;
        }

        /// <summary>
        /// Ctrl+C. The selection is first cloned in place. The clones, not the originals, are then
        /// taken out of the level, deactivated and parked under the clipboard holder. The originals
        /// stay where they were, and the selection ends up empty.
        /// </summary>
        private void CopySelection()
        {
            EELevelObject levelObject;
            List<EditablePart> entities;
            // Before the clipboard list is cleared, the previous clipboard entities are removed
            // from the entity registry.
            for (int i = 0; i < clipboard.size(); i++)
            {
                EditablePart entity = clipboard.get(i);
                GameContext.Entities.removeEntity(entity);
            }

            // This clone uses no offset, does not refresh the selection display and writes no
            // snapshot, but it does make the clones the current selection. The code below relies
            // on that when it reads SelectionSet.
            this.CloneSelection(Vector2.zero, false, false);

            levelObject = (EELevelObject) LevelObject.getLevelObject();
            clipboard.clear();

            entities = SelectionSet.ToList();
            for (int i = 0; i < entities.Count; i++)
            {
                EditablePart entity = entities[i];

                // Only entities that have an EntityObjectLink are put in the clipboard; others
                // stay selected until RemoveAll below.
                EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                if (entityTransform != null)
                {
                    clipboard.put(entity);

                    levelObject.removeEntity(entity);

                    entityTransform.getObject().setActive(false);
                    // The parked object is reparented at its current level-local position and
                    // stays inactive until a paste clones it.
                    GetClipboardHolder().addChild(entityTransform.getObject(), entityTransform.getPosition(), false);
                }
            }

            SelectionSet.RemoveAll(this, true);
        }

        /// <summary>
        /// Ctrl+V. Each clipboard entry is cloned again at zero offset, so the same clipboard can
        /// be pasted repeatedly. The pasted copies go into the active layer rather than the layer
        /// they were copied from, and they become the new selection. An empty clipboard still
        /// clears the selection and writes a snapshot.
        /// </summary>
        private void PasteClipboard()
        {
            SelectionSet.RemoveAll(this, false);
            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();

            for (int i = 0; i < clipboard.size(); i++)
            {
                EditablePart entity = SelectionVisuals.CloneAtOffset(clipboard.get(i), default(Vector2));
                SetupEntityDragging(entity);
                levelObject.addEntity(LayerManager.GetActiveLayer(), entity);
                SelectionSet.Add(entity, this, false, false);

                EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                // The clone comes from an inactive parked object, so it is activated here to
                // appear in the level.
                if (entityTransform != null)
                    entityTransform.getObject().setActive(true);
            }

            levelObject.updateZOrder();
            OnSelectionChanged(false);
            this.SaveSnapshot(true);

            // The graph is rebuilt in a job with delay 0, after the pasted entities are in place.
            GameContext.Jobs.invokeLater(0, () => levelObject.buildGraph(), "buildGraph", false, 0);
        }

        /// <summary>
        /// Handles edit keys in a fixed order. Deleting a chosen dot, inserting a dot, Ctrl+C and
        /// Ctrl+V return early. The bracket, Alt layer and digit handlers fall through, so the key
        /// still goes to HandleEntityKey for each selected entity afterwards.
        /// </summary>
        private void HandleEditKey(KeyDownEvent evt)
        {
            if (GameContext.IsPaused)
                return; // при паузе не работает редактирование уровня.

            EntityBase selectedEntity = SelectionSet.GetSingle();

            // Deleting a dot takes priority over deleting entities. With a dot chosen, Delete
            // removes only that dot and its spot, and the entity stays.
            if (evt.myKeyCode == KeyCode.Delete && selectedEntity != null && selectedDot != null)
            {
                RemoveSpot(selectedDot);
                selectedEntity.getComponent<DotComponent>(DotComponent.Key).removeDot(selectedDot);
                ClearSelectedDot();
                editorWindow.refreshProperties();
                this.SaveSnapshot(true);
                return;
            }

            if (evt.myKeyCode == KeyCode.Insert || (GameContext.Ui.isAnyControlPressed() && evt.myKeyCode == KeyCode.I))
            {
                if (selectedEntity != null)
                {
                    DotComponent dotComponent = selectedEntity.getComponent<DotComponent>(DotComponent.Key);

                    if (dotComponent != null)
                    {
                        Dot dot = new Dot();
                        dot.myId = GameContext.nextDotId();
                        NameComponent nameComponent = selectedEntity.getComponent<NameComponent>(NameComponent.Key);
                        dot.myOwner = nameComponent.getDescription();
                        dotComponent.addDot(dot);
                        addSpotForDot(selectedEntity, dot, this);
                        // The dot is marked local and visible after its spot is created.
                        // addSpotForDot skips dots that aren't visible in the editor, so the spot
                        // exists only if the dot was already visible.
                        dot.myIsLocalDot = true;
                        DotComponent.setVisibleInEditor(dot);
                        SelectDot(dot);
                        this.SaveSnapshot(true);

                        return;
                    }
                }
            }

            // Copying needs a non-empty selection; pasting below does not.
            if (SelectionSet.GetCount() > 0 && GameContext.Ui.isAnyControlPressed() && evt.myKeyCode == KeyCode.C)
            {
                CopySelection();
                return;
            }

            if (GameContext.Ui.isAnyControlPressed() && evt.myKeyCode == KeyCode.V)
            {
                PasteClipboard();
                return;
            }

            // изменение z-order'a
            if (SelectionSet.GetCount() > 0 && GameContext.Ui.isAnyControlPressed())
            {
                // Ctrl+[ and Ctrl+] move the whole selection down or up within the layers as a
                // group, then refresh the z-order and save a snapshot.
                switch (evt.myKeyCode)
                {
                    case KeyCode.LeftBracket:
                    {
                        EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                        levelObject.moveEntitiesTopDownOnLayers(SelectionSet.ToList());
                        levelObject.updateZOrder();
                        this.SaveSnapshot(true);

                        break;
                    }
                    case KeyCode.RightBracket:
                    {
                        EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                        levelObject.moveEntitiesTopUpOnLayers(SelectionSet.ToList());
                        levelObject.updateZOrder();
                        this.SaveSnapshot(true);

                        break;
                    }
                }
            }

            // Alt with minus or plus moves each selected entity one layer down or up, within 0 to
            // GameRules.getLayerCount() - 1. A moved entity takes on the frozen and visible state
            // of its new layer. A snapshot is written for each entity moved, so moving three
            // entities adds three undo steps.
            if (SelectionSet.GetCount() > 0 && GameContext.Ui.isAnyAltPressed()) // Меняем слой для выделенных объектов
            {
                if (evt.myKeyCode == KeyCode.Minus || evt.myKeyCode == KeyCode.KeypadMinus)
                {
                    List<EditablePart> entities = SelectionSet.ToList();
                    for (int i = 0; i < entities.Count; i++)
                    {
                        int layerIndex = entities[i].getComponent<LayerData>(LayerData.Key).myLayerIndex;

                        if (layerIndex > 0)
                        {
                            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                            levelObject.changeEntityLayer(layerIndex - 1, entities[i]);
                            LayerManager.SetEntityFrozen(entities[i], LayerManager.IsLayerFrozen(layerIndex - 1));
                            LayerManager.SetEntityVisible(entities[i], LayerManager.IsLayerVisible(layerIndex - 1));
                            this.SaveSnapshot(true);

                            levelObject.updateZOrder();
                        }
                    }
                }
                else if (evt.myKeyCode == KeyCode.Equals || evt.myKeyCode == KeyCode.KeypadPlus) // меняем слой для выделенных объектов
                {
                    List<EditablePart> entities = SelectionSet.ToList();
                    for (int i = 0; i < entities.Count; i++)
                    {
                        int layerIndex = entities[i].getComponent<LayerData>(LayerData.Key).myLayerIndex;

                        if (layerIndex < GameRules.getLayerCount() - 1)
                        {
                            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                            levelObject.changeEntityLayer(layerIndex + 1, entities[i]);
                            LayerManager.SetEntityFrozen(entities[i], LayerManager.IsLayerFrozen(layerIndex + 1));
                            LayerManager.SetEntityVisible(entities[i], LayerManager.IsLayerVisible(layerIndex + 1));
                            this.SaveSnapshot(true);

                            levelObject.updateZOrder();
                        }
                    }
                }
            }

            // A digit key activates the layer of that number and assigns it through
            // LayerManager.AssignLayerToEntities. A single snapshot follows however many digits
            // matched, which can be at most one.
            bool layerChanged = false;
            for (int i = 0; i < digits.Length; i++)
            {
                if (digits[i] == evt.myKeyCode)
                {
                    layerChanged = true;
                    LayerManager.SetActiveLayer(i, true);
                    LayerManager.AssignLayerToEntities(i);
                }
            }

            if (layerChanged)
                this.SaveSnapshot(true);

            // Every key that did not return above is also passed to HandleEntityKey for each
            // selected entity, going from the last entity to the first.
            List<EditablePart> selectedEntities = SelectionSet.ToList();
            for (int i = selectedEntities.Count - 1; i >= 0; i--)
            {
                EditablePart entity = selectedEntities[i];
                HandleEntityKey(evt, entity);
            }

            // Home, End and Delete change entity geometry, so the graph is rebuilt in a job
            // scheduled with delay 100.
            if (evt.myKeyCode == KeyCode.Home || evt.myKeyCode == KeyCode.End || evt.myKeyCode == KeyCode.Delete)
                GameContext.Jobs.invokeLater(100, () => ((EELevelObject) LevelObject.getLevelObject()).buildGraph(), "BuildGraphJob", false, 0);
        }

        /// <summary>
        /// Applies one key to one entity. Delete removes it completely, Home mirrors X around the
        /// level origin, End mirrors Y, and H sets the renderer tiling. Each handled case writes
        /// its own snapshot. The return value is false on every path.
        /// </summary>
        private bool HandleEntityKey(KeyDownEvent evt, EditablePart entity)
        {
            EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
            switch (evt.myKeyCode)
            {
                case KeyCode.Delete:
                    // The last argument is true only when this is the single selected entity.
                    SelectionSet.Remove(entity, this, SelectionSet.GetCount() == 1);
                    levelObject.removeEntity(entity);
                    // The order matters: the entity leaves the selection and the level's layer
                    // lists, its object is destroyed, and only then is it removed from the entity
                    // registry.
                    entity.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().destroy();
                    levelObject.updateZOrder();
                    GameContext.Entities.removeEntity(entity);
                    this.SaveSnapshot(true);

                    break;
                case KeyCode.Home:
                {
                    EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                    // Mirrors across the level's vertical axis: X = 2.5 becomes -2.5. The End case
                    // below does the same for Y.
                    entityTransform.X = -entityTransform.X;
                    this.SaveSnapshot(true);

                    break;
                }
                case KeyCode.End:
                {
                    EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                    entityTransform.Y = -entityTransform.Y;
                    this.SaveSnapshot(true);

                    break;
                }
                case KeyCode.H:
                {
                    EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                    entityTransform.getObject().rendererHolder.tiling(150f, 180f);
                    entityTransform.getObject().rendererHolder.updateShader();
                    this.SaveSnapshot(true);

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves in level-local units and does not divide by zoom the way a mouse drag does. The
        /// fast flag multiplies the step by ten, so 0.01 becomes 0.1.
        /// </summary>
        private void MoveEntity(EntityBase entity, bool fast, float dx, float dy)
        {
            if (fast)
            {
                dx *= 10f;
                dy *= 10f;
            }

            EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            entityTransform.X = entityTransform.X + dx;
            entityTransform.Y = entityTransform.Y + dy;
        }

        /// <summary>
        /// Entry point for key presses. It handles the save, fill, select-all, undo/redo and sort
        /// keys first, then passes every key on to HandleEditKey, including keys it has already
        /// handled.
        /// </summary>
        public void OnKeyDown(KeyDownEvent evt)
        {
            switch (evt.myKeyCode)
            {
                case KeyCode.S:
                    if (GameContext.Ui.isAnyControlPressed())
                    {
                        // When saving is blocked, an info window asks for the level to be reloaded
                        // or the editor reopened instead of writing the file.
                        if (this.canSave)
                            this.SaveLevel(null);
                        else
                        {
                            InfoWindow infoWindow = GameContext.Ui.openWindowWithFog<InfoWindow>(GameRules.getEditorWindowPath(), WindowType.System, null);
                            infoWindow.setHeadText("Уровень не может быть сохранен!");
                            infoWindow.setInfoText("Необходимо перезагрузить уровень или перезайти в редактор");
                        }
                    }

                    break;
                // Ctrl+F fills the visible area with the object chosen in the editor window and
                // saves one snapshot for the whole fill.
                case KeyCode.F:
                    if (GameContext.Ui.isAnyControlPressed() && !Str.isNullOrEmpty(editorWindow.getSelectedObjectName()))
                    {
                        FillScreenWith(editorWindow.getSelectedObjectName());
                        this.SaveSnapshot(true);
                    }

                    break;
                // Ctrl+A replaces the selection with the entities of every layer. Holding Shift as
                // well passes true as the third AddRange argument.
                case KeyCode.A:
                    if (GameContext.Ui.isAnyControlPressed())
                    {
                        bool skipLayerCheck = GameContext.Ui.isAnyShiftPressed();
                        SelectionSet.RemoveAll(this, true);
                        EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                        for (int i = 0; i < GameRules.getLayerCount(); i++)
                            SelectionSet.AddRange(levelObject.getEntities(i), this, skipLayerCheck, true);
                    }

                    break;
                // The selection is cleared before Ctrl+Z or Ctrl+Shift+Z, because undo and redo
                // replace all entities with those of a reloaded level.
                case KeyCode.Z:
                    if (GameContext.Ui.isAnyControlPressed())
                    {
                        SelectionSet.RemoveAll(this, true);
                        if (GameContext.Ui.isAnyShiftPressed())
                            Redo();
                        else
                            Undo();
                    }

                    break;
                // Alt+O sorts only the active layer by Y, and only when it is not the last layer.
                // Ctrl+O sorts every layer. The Alt branch is tested first, so Ctrl+Alt+O takes
                // it.
                case KeyCode.O:
                    if (GameContext.Ui.isAnyAltPressed() && editorWindow.getCategory() == SelectedObjectCategory.Decorations)
                    {
                        EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                        int currentLayerIndex = LayerManager.GetActiveLayer();
                        if (currentLayerIndex < GameRules.getLayerCount() - 1)
                        {
                            levelObject.getEntities(currentLayerIndex).Sort(yOrderComparer);
                            levelObject.updateZOrder(currentLayerIndex);
                            this.SaveSnapshot(true);
                        }
                    }
                    else if (GameContext.Ui.isAnyControlPressed() && editorWindow.getCategory() == SelectedObjectCategory.Decorations)
                    {
                        EELevelObject levelObject = (EELevelObject) LevelObject.getLevelObject();
                        for (int i = 0; i < GameRules.getLayerCount(); i++)
                            levelObject.getEntities(i).Sort(yOrderComparer);

                        this.SaveSnapshot(true);
                        levelObject.updateZOrder();
                    }

                    break;
            }

            HandleEditKey(evt);
        }

        /// <summary>
        /// Tiles copies of an object over the view. Starting at the level origin, it steps by the
        /// first copy's hover-collider size out to the camera's right-top point, placing four
        /// mirrored copies per cell, one in each quadrant. With a size of 2×1 and a right-top of
        /// (5, 3), x takes 0, 2, 4 and y takes 0, 1, 2, giving 9 cells and 36 entities.
        /// </summary>
        private void FillScreenWith(Str animatorName)
        {
            // Spot types are excluded from filling.
            if (EELevelObject.getSpotTypeNames().IndexOf(animatorName) != -1) //Point - обрабатывается отдельно.
                return;

            Vector3 size = default(Vector3);
            float y = 0f;
            while (y < CameraUtils.getRightTopPoint().y)
            {
                float x = 0f;
                while (x < CameraUtils.getRightTopPoint().x)
                {
                    EditablePart entity = this.CreateEntity(animatorName);
                    if (size == default(Vector3))
                        size = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().getHoverCollider().bounds.size;
                    // Each copy is centred in its cell: the first cell's copies go to (1, 0.5),
                    // (1, -0.5), (-1, 0.5) and (-1, -0.5) for a 2×1 size.
                    this.PlaceEntity(entity, x + size.x / 2f, y + size.y / 2f);
                    entity = this.CreateEntity(animatorName);
                    this.PlaceEntity(entity, x + size.x / 2f, -y - size.y / 2f);
                    entity = this.CreateEntity(animatorName);
                    this.PlaceEntity(entity, -x - size.x / 2f, y + size.y / 2f);
                    entity = this.CreateEntity(animatorName);
                    this.PlaceEntity(entity, -x - size.x / 2f, -y - size.y / 2f);
                    x += size.x;
                }
                y += size.y;
            }
        }

        /// <summary>
        /// Converts a world point to level-local coordinates by subtracting the level's world
        /// position and dividing by zoom. With the level at x = 1 and zoom 0.5, a world x of 2
        /// gives a local X of 2. Nothing happens if the level is not an EELevelObject.
        /// </summary>
        private void PlaceEntity(EditablePart entity, float x, float y)
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null)
                return;

            Vector3 position = LevelObject.getLevelObject().transform.position;
            // The level is set to unit scale while the entity is added to the active layer, and
            // its scale is set back to zoom at the end.
            LevelObject.getLevelObject().transform.localScale = Vector3.one;
            levelObject.addEntity(LayerManager.GetActiveLayer(), entity);

            EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            entityTransform.X = (x - position.x) / zoom;
            entityTransform.Y = (y - position.y) / zoom;

            // A new entity needs the drag and click delegates before the user can select or move
            // it.
            SetupEntityDragging(entity);
            levelObject.updateZOrder();
            LevelObject.getLevelObject().transform.localScale = new Vector3(zoom, zoom, 1f);
        }

        /// <summary>
        /// Creates the object under the mouse by turning the screen point into a world point for
        /// PlaceEntity, then makes it the only selected entity and saves a snapshot.
        /// </summary>
        public EntityBase CreateEntityAtMouse(Str objectName)
        {
            EditablePart entity = this.CreateEntity(objectName);
            Vector3 pos = WindowManager.getMousePoint();
            pos = GameContext.getCamera().ScreenToWorldPoint(pos);
            this.PlaceEntity(entity, pos.x, pos.y);

            this.SelectSingle(entity);
            this.SaveSnapshot(true);

            return entity;
        }

        /// <summary>
        /// Names listed in the spot-type names become spot entities by their index in that list.
        /// Any other name becomes an animator entity whose decor flag comes from the DefaultDecor
        /// preference.
        /// </summary>
        private EditablePart CreateEntity(Str animatorName)
        {
            EditablePart entity;
            int index = EELevelObject.getSpotTypeNames().IndexOf(animatorName);
            if (index != -1)
                entity = EELevelObject.createEntityForSpot(index);
            else
            {
                entity = EELevelObject.createEntityForAnimator(animatorName, null, null, SequenceSwitchType.Normal);
                // The decor flag applies only to animator entities, not to spot entities.
                entity.getComponent<NameComponent>(NameComponent.Key).setDecor(Preferences.getBool("DefaultDecor", true));

                BaseObject object2d = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();

                // Each of the three animator kinds gets a collider, its calculation variables and
                // red gizmos; a mesh animator also starts its default sequence.
                MeshAnimator meshObject = object2d as MeshAnimator;
                if (meshObject != null)
                {
                    meshObject.setSequence(meshObject.getDefaultSequence(), SequenceSwitchType.Normal);
                    meshObject.addCollider(null);
                    meshObject.setCalcVars(null);
                    meshObject.drawGizmos(Color.red);
                }
                else
                {
                    SplineAnimator splineObject = object2d as SplineAnimator;
                    if (splineObject != null)
                    {
                        splineObject.addCollider(null);
                        splineObject.setCalcVars(null);
                        splineObject.drawGizmos(Color.red);
                    }
                    else
                    {
                        (object2d as SpineAnimator).addCollider(null);
                        (object2d as SpineAnimator).setCalcVars(null);
                        (object2d as SpineAnimator).drawGizmos(Color.red);
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Sets every level spot's button animator back to the frame that matches its type. This
        /// undoes any highlight from HighlightNearestSpot and runs when the selection becomes
        /// empty. An error is logged if the level has no spot list.
        /// </summary>
        private void ResetSpotFrames()
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                DotList<EntityBase> levelSpots = levelObject.getSpots();
                if (levelSpots != null)
                {
                    for (int i = 0; i < levelSpots.size(); i++)
                    {
                        ButtonComponent button = levelSpots.get(i).getComponent<ButtonComponent>(ButtonComponent.Key);
                        button.createdAnimator.setFrame(button.createdAnimator.getType());
                    }

                    return;
                }

                Debug.LogError("No spots to set type");
            }
        }

        /// <summary>
        /// Replaces any pending highlight job, so a burst of drag events produces one highlight
        /// pass, scheduled with delay 0.
        /// </summary>
        private void ScheduleNearestSpotHighlight()
        {
            if (nearestSpotJob != null)
                GameContext.Jobs.destroyJob(nearestSpotJob);

            nearestSpotJob = GameContext.Jobs.invokeLater(0, ShowNearestSpotForSelection, "ShowNearestSpotForSelectedEntityJob", false, 0);
        }

        /// <summary>
        /// Needs at least two entries: the shown state and one before it. For example, undoStack
        /// [0, 1, 2] becomes [0, 1], 2 goes to the front of redoStack, and folder 1 is loaded. With
        /// a single entry nothing happens, so the first snapshot is never undone.
        /// </summary>
        private void Undo()
        {
            int index = undoStack.Count - 1;
            if (index > 0)
            {
                IListenerHolder levelLoadedListener = null;

                redoStack.Insert(0, undoStack[index]);
                undoStack.RemoveAt(index);

                string fullPathToFile = GameContext.getAppPath() + "/editor/tempLevel/" + undoStack[index - 1];
                fullPathToFile += "/level.txt";

                SelectionSet.RemoveAll(this, false);
                GameContext.setPlaying(false);
                GameContext.setEditMode(true);
                // The load is asynchronous; the work that must happen after it runs in the
                // LevelLoadedEvent listener below.
                GameContext.Levels.loadLevelAsync(Str.create(fullPathToFile), 0, false, true);
                // Read from the level object that is current right after the load starts, then set
                // on the loaded level by the listener.
                int lvlNum = LevelObject.getLevelObject().getLevelNum();
                levelLoadedListener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
                {
                    levelLoadedListener.unlisten();
                    evt.levelObject.setLevelNum(lvlNum);
                    // The reloaded level has new entity objects, so ApplyEditMode rewires dragging
                    // on them. History is not restarted, so both stacks keep their entries.
                    ApplyEditMode();
                });
            }
        }

        /// <summary>
        /// Takes the most recently undone folder from the front of redoStack and pushes it back
        /// onto undoStack. After undoing from [0, 1, 2], a redo restores [0, 1, 2] and loads folder
        /// 2. The reload then works the same way as in Undo.
        /// </summary>
        private void Redo()
        {
            if (redoStack.Count > 0)
            {
                IListenerHolder levelLoadedListener = null;

                int index = redoStack[0];
                undoStack.Add(index);
                redoStack.RemoveAt(0);

                string fullPathToFile = GameContext.getAppPath() + "/editor/tempLevel/" + index;
                fullPathToFile += "/level.txt";

                SelectionSet.RemoveAll(this, false);
                GameContext.setPlaying(false);
                GameContext.setEditMode(true);
                GameContext.Levels.loadLevelAsync(Str.create(fullPathToFile), 0, false, true);
                int lvlNum = LevelObject.getLevelObject().getLevelNum();
                levelLoadedListener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
                {
                    levelLoadedListener.unlisten();
                    evt.levelObject.setLevelNum(lvlNum);
                    ApplyEditMode();
                });
            }
        }

        /// <summary>Starts the undo history of the level in place: its first snapshot is the state that undo goes back to.</summary>
        public void StartHistory()
        {
            // Only the undo stack is cleared here; the snapshot below clears the redo stack and,
            // with false, marks the loaded level as unmodified.
            undoStack.Clear();
            SaveSnapshot(false);
        }

        /// <summary>
        /// Records the current level as the next numbered snapshot. With snapshotIndex 5, the JSON
        /// goes to editor/tempLevel/5/level.txt, 5 is pushed onto undoStack and the index becomes
        /// 6. Without an EELevelObject the modified flag is still set and redo is still cleared,
        /// but nothing is written.
        /// </summary>
        public void SaveSnapshot(bool isModified = true)
        {
            this.modified = isModified;
            // Any new snapshot starts a new branch, so undone states can no longer be redone.
            redoStack.Clear();
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                string fullPathToFile = GameContext.getAppPath() + "/editor/tempLevel/" + snapshotIndex;
                Directory.CreateDirectory(fullPathToFile);

                WriteToDiskSimple fileWriter = new WriteToDiskSimple(fullPathToFile + "/level.txt");

                JsonSerializer serializer = new JsonSerializer();
                levelObject.serialize(serializer);
                fileWriter.writeToDisk(serializer.serialize());
                undoStack.Add(snapshotIndex);
                snapshotIndex++;
            }
        }

        /// <summary>
        /// Attaches six delegates to an entity through SelectionVisuals.ConfigureListeners, in the
        /// order that method expects. Judged by what they do, the first updates the selection, the
        /// second starts a drag, the third moves the selection, the fourth ends the drag, the fifth
        /// passes a plain click to the window, and the sixth closes popups.
        /// </summary>
        private void SetupEntityDragging(EditablePart entity)
        {
            SelectionVisuals.ConfigureListeners
            (
                entity,
                () =>
                {
                    editorWindow.closePopups();
                    if (editorWindow != null)
                    {
                        // With Shift held, the entity's membership in the selection is toggled.
                        // Otherwise, if it can be selected, it becomes the only selection and,
                        // when the AutoSelectLayer preference is on (the default), its layer
                        // becomes active.
                        if (GameContext.Ui.isAnyShiftPressed())
                        {
                            if (!SelectionSet.Contains(entity))
                                SelectionSet.Add(entity, this, false, true);
                            else
                                SelectionSet.Remove(entity, this, true);
                        }
                        else if (SelectionSet.CanSelect(entity))
                        {
                            SelectionSet.RemoveAll(this, false);
                            SelectionSet.Add(entity, this, false, true);
                            if (Preferences.getBool("AutoSelectLayer", true))
                                LayerManager.SetActiveLayer(entity.getComponent<LayerData>(LayerData.Key).myLayerIndex, true);
                        }

                        editorWindow.setCategory(SelectedObjectCategory.Selection);
                        editorWindow.refreshProperties();
                    }
                },
                () =>
                {
                    // Colliders stay suppressed from the start of the drag until the drop delegate
                    // turns them back on.
                    GameContext.Ui.SuppressColliders = true;
                    editorWindow.closePopups();
                    // Dragging an unselected entity selects it first, adding it when Shift is
                    // held, so the move below acts on it.
                    if (!SelectionSet.Contains(entity))
                    {
                        if (GameContext.Ui.isAnyShiftPressed())
                            SelectionSet.Add(entity, this, false, true);
                        else
                            SelectSingle(entity);

                        editorWindow.setCategory(SelectedObjectCategory.Selection);
                        editorWindow.refreshProperties();
                    }

                    isDragging = true;
                    // Left Alt at drag start clones the selection in place. The clones become the
                    // selection and are what moves, while the originals stay behind.
                    // isCloneDragging stops a second clone during the same drag.
                    if (GameContext.Ui.isKeyPressed(KeyCode.LeftAlt) && !isCloneDragging)
                    {
                        CloneSelection(default(Vector2), true, true);
                        lastDragOffset = Vector3.zero;
                        isCloneDragging = true;
                    }
                },
                delta =>
                {
                    editorWindow.closePopups();
                    // During a clone drag the delta is treated as a running total, and the
                    // previous total is subtracted to get this call's step. Deltas of 0.2 and then
                    // 0.5 give steps of 0.2 and 0.3.
                    if (isCloneDragging)
                    {
                        Vector3 current = delta;
                        delta -= lastDragOffset;
                        lastDragOffset = current;
                    }

                    List<EditablePart> selectedEntities = SelectionSet.ToList();
                    for (int i = 0; i < selectedEntities.Count; i++)
                    {
                        EntityObjectLink entityTransform = selectedEntities[i].getComponent<EntityObjectLink>(EntityObjectLink.Key);
                        // Deltas are divided by zoom to get level-local movement: with zoom 0.5, a
                        // 0.1 delta moves X by 0.2.
                        entityTransform.X = entityTransform.X + delta.x / zoom;
                        entityTransform.Y = entityTransform.Y + delta.y / zoom;
                        editorWindow.updateTransformProperty();
                    }

                    ScheduleNearestSpotHighlight();
                    EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                    if (levelObject != null)
                    {
                        // Every layer is re-sorted by Y and the z-order updated on each move, so
                        // overlap follows the vertical position while dragging.
                        for (int i = 0; i < GameRules.getLayerCount(); i++)
                            levelObject.getEntities(i).Sort(yOrderComparer);

                        levelObject.updateZOrder();
                    }
                },
                () =>
                {
                    // The graph is rebuilt and one snapshot is saved per drag, at the drop rather
                    // than on each move.
                    isDragging = false;
                    editorWindow.closePopups();
                    EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                    if (levelObject != null)
                        levelObject.buildGraph();

                    isCloneDragging = false;
                    SaveSnapshot(true);
                    GameContext.Ui.SuppressColliders = false;
                },
                () =>
                {
                    // Only a plain click in edit mode, with no Ctrl, Shift or Alt held, reaches
                    // the window's onEntityClicked.
                    if (GameContext.isEditMode() && !GameContext.Ui.isAnyControlPressed() && !GameContext.Ui.isAnyShiftPressed() && !GameContext.Ui.isAnyAltPressed())
                        editorWindow.onEntityClicked(entity);
                },
                () => editorWindow.closePopups()
            );
        }

        /// <summary>
        /// Clones each selected entity by the given offset into the same layer as its source and
        /// selects the clones instead of the originals. The selection is cleared before the level
        /// check, so without an EELevelObject the selection ends up empty and nothing is cloned.
        /// </summary>
        private void CloneSelection(Vector2 offset = default(Vector2), bool updateSelection = true, bool saveSnapshot = true)
        {
            List<EditablePart> selectedEntities = SelectionSet.ToList();
            SelectionSet.RemoveAll(this, false);
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                for (int i = 0; i < selectedEntities.Count; i++)
                {
                    LayerData layerData = selectedEntities[i].getComponent<LayerData>(LayerData.Key);
                    EditablePart clone = SelectionVisuals.CloneAtOffset(selectedEntities[i], offset);
                    SetupEntityDragging(clone);
                    levelObject.addEntity(layerData.myLayerIndex, clone);
                    SelectionSet.Add(clone, this, false, false);
                }

                levelObject.updateZOrder();
                if (updateSelection)
                    OnSelectionChanged(false);

                if (saveSnapshot)
                    this.SaveSnapshot(true);
            }
        }

        /// <summary>
        /// Forgets the chosen dot, makes the entity the only selection and shows its properties in
        /// the Selection category.
        /// </summary>
        public void SelectSingle(EditablePart entity)
        {
            ClearSelectedDot();
            SelectionSet.RemoveAll(this, false);
            SelectionSet.Add(entity, this, false, true);
            editorWindow.setCategory(SelectedObjectCategory.Selection);
            editorWindow.refreshProperties();
        }

        /// <summary>
        /// Static because the event listener registered in RegisterShortcuts calls it; it reaches
        /// the current editor through SceneUtil. With one entity selected it schedules the
        /// nearest-spot highlight, with several it refreshes the properties, and with none it
        /// resets the spot frames and clears the properties.
        /// </summary>
        private static void OnSelectionChanged(bool showSelection)
        {
            // A dot stays chosen only while its entity is the one selected.
            SceneUtil.getLevelEditor()?.ClearSelectedDot();
            int count = SelectionSet.GetCount();
            if (count == 1)
            {
                SceneUtil.getLevelEditor().ScheduleNearestSpotHighlight();
                editorWindow.refreshProperties();
            }
            else if (count > 1)
                editorWindow.refreshProperties();
            else
            {
                SceneUtil.getLevelEditor().ResetSpotFrames();
                editorWindow.clearProperties();
            }

            // showSelection also switches the window to the Selection category.
            if (showSelection)
            {
                editorWindow.setCategory(SelectedObjectCategory.Selection);
                editorWindow.refreshProperties();
            }
        }

        /// <summary>
        /// Applies the current edit-mode flag, whether entering or leaving. Entering creates the
        /// window once, shows it and wires dragging onto every entity, which is needed after each
        /// level load. Leaving closes the window, turns game time and script execution back on, and
        /// destroys this editor.
        /// </summary>
        public void ApplyEditMode()
        {
            SelectionSet.Clear();
            ClearSelectedDot();
            canSave = true;
            // The game's own UI is shown only outside edit mode.
            GameContext.getBoot().showUI(!GameContext.isEditMode());
            if (GameContext.isEditMode())
            {
                // Script execution is turned off while editing and back on in the leaving branch.
                ManuscriptEngine.allowExecution(false);
                if (editorWindow == null)
                {
                    editorWindow = GameContext.Ui.createWindow<LevelEditorWindow>(WindowType.HUD);
                    // The window is kept alive across level loads, so the null check above creates
                    // it only once per process.
                    GameContext.keepAlive(editorWindow);
                    editorWindow.explicitOnCreated();
                }

                editorWindow.showNow();
                editorWindow.refreshLayers();
                // A ticked Border box shows the border over each level the editor opens again.
                SetBorderVisible(editorWindow.getChildByName<NICheckbox>("BorderCheckbox").isChecked());
                rubberBand = PositionHelper.getOrAddComponent<RubberBand>(editorWindow);
                PositionHelper.getOrAddComponent<WorkScreen4x3>(editorWindow);
                EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                if (levelObject != null)
                {
                    // Entities of a newly loaded level have no editor delegates yet, so every
                    // entity in every layer gets them here.
                    for (int i = 0; i < GameRules.getLayerCount(); i++)
                    {
                        List<EditablePart> entities = levelObject.getEntities(i);
                        for (int j = 0; j < entities.Count; j++)
                        {
                            EditablePart entity = entities[j];
                            SetupEntityDragging(entity);
                        }
                    }

                    GameContext.Jobs.invokeLater(0, () => levelObject.buildGraph(), "buildGraph", false, 0);
                }

                GameContext.Cursor.resetCursor();
                GameTime.setEnabled(false);
                GameContext.getCamera().backgroundColor = StringUtils.fromHex("314D79");
                return;
            }

            // Leaving edit mode: this branch ends by destroying the editor, so callers such as
            // ExitEditor must not use it afterwards.
            SceneUtil.onEditorClosed();
            editorWindow.close();
            GameContext.Cursor.setCursor(0);
            ManuscriptEngine.allowExecution(true);
            GameTime.setEnabled(true);
            GameContext.getCamera().backgroundColor = Color.black;
            destroy();
        }

        /// <summary>
        /// Restarts the current level through the boot object while staying in edit mode. Once it
        /// has loaded, edit mode is applied and the undo history starts over from the reloaded
        /// state.
        /// </summary>
        public void ReplayLevel()
        {
            IListenerHolder levelLoadedListener = null;

            SelectionSet.RemoveAll(this, false);
            GameContext.setPlaying(false);
            GameContext.setEditMode(true);
            GameContext.getBoot().replayLevel();
            levelLoadedListener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
            {
                levelLoadedListener.unlisten();
                ApplyEditMode();
                // StartHistory clears the undo stack but snapshotIndex keeps counting, so the new
                // first snapshot gets a fresh folder number.
                StartHistory();
            });
        }

        /// <summary>
        /// Loads the temporary level only when a level object exists. Once it has loaded, edit mode
        /// is applied and the history starts again from it.
        /// </summary>
        public void LoadTempLevel()
        {
            SelectionSet.RemoveAll(this, true);
            GameContext.setPlaying(false);
            if (LevelObject.getLevelObject() != null)
            {
                IListenerHolder levelLoadedListener = null;

                GameContext.setEditMode(true);
                GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/tempLevel"), 0, true, false);
                levelLoadedListener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
                {
                    levelLoadedListener.unlisten();
                    ApplyEditMode();
                    StartHistory();
                });
                // A load that fails sends no LevelLoadedEvent, so the listener also goes once the
                // load job has run; a later load (an undo's) does not run it.
                GameContext.Jobs.invokeLater(0, () => levelLoadedListener.unlisten(), "TempLevelLoadedJob", false, 0);
            }
        }

        /// <summary>
        /// Writes the level to a file named from its level number, padded by
        /// intToStrWithLeadingZeros. The modified flag is cleared even when the save is refused.
        /// onSaved runs only if save returns without an exception; an exception from either is
        /// logged and shown in an info window.
        /// </summary>
        public void SaveLevel(ActionCallback onSaved = null)
        {
            modified = false;
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null || !canSave)
                return;

            try
            {
                levelObject.save("Assets/Resources/Common/Data/Levels/level" + StringUtils.intToStrWithLeadingZeros(levelObject.getLevelNum(), 3) + ".txt");
                if (onSaved != null)
                    onSaved.Invoke();
            }
            catch (Exception exception)
            {
                GameContext.Errors.registerException(exception, "");
                InfoWindow infoWindow = GameContext.Ui.openWindowWithFog<InfoWindow>(GameRules.getEditorWindowPath(), WindowType.System, null);
                infoWindow.setHeadText("Ошибка при сохранении уровня!");
                infoWindow.setInfoText(exception.Message);
            }
        }

        /// <summary>
        /// Writes the current level to tempLevel.txt; nothing happens unless the level is an
        /// EELevelObject.
        /// </summary>
        public void SaveTempLevel()
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null)
                return;

            levelObject.save("Assets/Resources/Common/Data/Levels/tempLevel.txt");
        }

        /// <summary>
        /// Removes tempLevel.txt if it exists, again only when the current level is an
        /// EELevelObject.
        /// </summary>
        public void DeleteTempLevel()
        {
            if ((LevelObject.getLevelObject() as EELevelObject) == null)
                return;

            string path = "Assets/Resources/Common/Data/Levels/tempLevel.txt";
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Only forgets the dot; the spots' active states are left as they are.
        /// </summary>
        public void ClearSelectedDot()
        {
            selectedDot = null;
        }

        /// <summary>
        /// Edit mode is turned off before ApplyEditMode so that it takes the leaving branch, which
        /// also destroys this editor.
        /// </summary>
        public void ExitEditor()
        {
            SelectionSet.RemoveAll(this, false);
            GameContext.setEditMode(false);
            this.ApplyEditMode();
        }

        /// <summary>
        /// Finds the spot whose name equals the dot id, removes it from the list and destroys it.
        /// Only the first match is handled.
        /// </summary>
        public void RemoveSpot(Dot dot)
        {
            string spotName = dot.myId.ToString();
            for (int i = 0; i < spots.size(); i++)
            {
                if (spots.get(i).name == spotName)
                {
                    spots.removeAt(i).destroy();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null for a dot that is not visible in the editor, because addSpotForDot never
        /// created a spot for it.
        /// </summary>
        public Spot FindSpot(Dot dot)
        {
            string spotName = dot.myId.ToString();
            for (int i = 0; i < spots.size(); i++)
            {
                if (spots.get(i).name == spotName)
                    return spots.get(i);
            }

            return null;
        }

        public void updateSpotForDotColor(Dot dot)
        {
            Spot spot = this.FindSpot(dot);
            if (spot != null)
            {
                // A colour stored under "DotColor_" plus the dot's data string replaces the frame;
                // an empty value falls back to the state frame.
                string customColor = Preferences.getString("DotColor_" + dot.myData.String, "");
                if (string.IsNullOrEmpty(customColor))
                {
                    spot.setFrame(this.GetSpotFrame(dot));
                    return;
                }

                spot.setCustomColor(customColor);
            }
        }

        /// <summary>
        /// The disabled check comes before the default check, so a dot that is both disabled and
        /// default gets frame 4.
        /// </summary>
        public int GetSpotFrame(Dot dot)
        {
            if (DotComponent.isDisabled(dot))
                return 4;

            if (DotComponent.isDefault(dot))
                return 0;

            return 3;
        }

        public void UpdateSpotPosition(EntityBase entity, Dot dot)
        {
            Spot spot = this.FindSpot(dot);
            if (spot != null)
            {
                // Copies the dot's stored position into the spot's local position, z included.
                spot.transform.localPosition = new Vector3(dot.myPosition.x, dot.myPosition.y, dot.myPosition.z);
            }
        }

        /// <summary>
        /// Creates and registers a spot for a dot that is visible in the editor, then attaches at
        /// most one preview based on the dot's data. The tests run in order: selector types, spawn
        /// item, owner or character spawn, then any data containing "dot".
        /// </summary>
        public override void addSpotForDot(EntityBase entity, Dot dot, SpotBuilder listener)
        {
            if (!dot.myIsVisibleInEditor)
                return;

            Spot spot = BaseObject.createObject<Spot>(null, true);
            this.SetupSpot(entity, dot, (ISelectionListener) listener, spot);
            spots.put(spot);
            if (dot.myData == SystemStrings.str_smallSelector || dot.myData == SystemStrings.str_bigSelector)
            {
                AttachSelector(entity, dot, spot);
                return;
            }

            if (dot.myData == SystemStrings.str_spawn_item)
            {
                this.AttachSpawnPreview(entity, spot, SystemStrings.str_itemProduction, dot);
                return;
            }

            if (dot.myData == SystemStrings.str_owner || dot.myData == SystemStrings.str_spawn_character)
            {
                this.AttachSpawnPreview(entity, spot, SystemStrings.str_ownerspawn, dot);
                return;
            }

            if (dot.myData.ToString().Contains("dot"))
                this.AttachTriggerPreview(entity, spot, SystemStrings.str_onTriggerEvent, dot);
        }

        /// <summary>
        /// Scales a selector mesh to the entity's label size times the entity's scale, using
        /// absolute values so flips do not invert it. A label of 2×1 with scaleX -1.5 gives a width
        /// of 3. Small selectors are scaled further by the GameRules factors.
        /// </summary>
        private static void AttachSelector(EntityBase entity, Dot dot, Spot spot)
        {
            MeshAnimator selector = (MeshAnimator) AnimatorRegistry.createFromResource(dot.myData == SystemStrings.str_smallSelector ? SystemStrings.str_selectorSmallMAName : SystemStrings.str_selectorMAName, false, false, false);
            selector.setSequence(selector.getDefaultSequence(), SequenceSwitchType.Normal);
            spot.addChild(selector, default(Vector3), false);
            EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            // The selector sits 0.001 above the entity's world z.
            PositionHelper.setZ(selector.transform, entityTransform.getObject().transform.position.z + 0.001f);
            selector.removeCollider();
            LabelData labelData = entity.getComponent<LabelData>(LabelData.Key);
            bool isSmall = dot.myData == SystemStrings.str_smallSelector;
            float width = Mathf.Abs(labelData.getWidth() * entityTransform.getScaleX());
            float height = Mathf.Abs(labelData.getHeight() * entityTransform.getScaleY());
            if (isSmall)
                selector.transform.localScale = new Vector3(width * GameRules.getSmallSelectorScaleX(), height * GameRules.getSmallSelectorScaleY(), 1f);
            else
                selector.transform.localScale = new Vector3(width, height, 1f);

            // onSizeChanged is assigned, not added to, so only the most recently attached selector
            // follows label size changes.
            labelData.onSizeChanged = () =>
            {
                width = Mathf.Abs(labelData.getWidth() * entityTransform.getScaleX());
                height = Mathf.Abs(labelData.getHeight() * entityTransform.getScaleY());
                if (selector != null)
                {
                    if (isSmall)
                    {
                        selector.transform.localScale = new Vector3(width * GameRules.getSmallSelectorScaleX(), height * GameRules.getSmallSelectorScaleY(), 1f);
                        return;
                    }

                    selector.transform.localScale = new Vector3(width, height, 1f);
                }
            };
        }

        /// <summary>
        /// Styles the spot at alpha 0.85 and picks a custom colour or a state frame. It names the
        /// spot by dot id, which FindSpot and SelectDot depend on. The spot is attached to the
        /// entity at the dot's local position, then its world z is set to 0.
        /// </summary>
        private void SetupSpot(EntityBase entity, Dot dot, ISelectionListener listener, Spot spot)
        {
            float x = dot.myPosition.x;
            float y = dot.myPosition.y;
            Color color = spot.rendererHolder.getColor();
            color.a = 0.85f;
            spot.rendererHolder.setColor(color);
            spot.setup(0.1f, true);
            spot.rendererHolder.updateShader();
            string customColor = Preferences.getString("DotColor_" + dot.myData.String, "");
            if (string.IsNullOrEmpty(customColor))
                spot.setFrame(this.GetSpotFrame(dot));
            else
                spot.setCustomColor(customColor);

            spot.name = dot.myId.ToString();
            SelectionVisuals.AttachSpot(entity, spot);
            spot.transform.localPosition = new Vector3(x, y, dot.myPosition.z);
            PositionHelper.setZ(spot.transform, 0f);
            spot.addCollider();
            spot.enableDD(true);
            // Dragging moves the spot by the world delta unless the dot is locked. It also turns
            // off hover on the owner entity and asks the listener to highlight the nearest level
            // spot; the drop handler writes the result back to the dot.
            spot.setDDListeners(null, delta =>
            {
                if (!IsDotLocked(dot))
                {
                    Vector3 position = spot.transform.position + delta;
                    spot.transform.position = position;
                }

                SelectionVisuals.SetHoverEnabled(entity, false);
                if (listener != null)
                    listener.HighlightNearestSpot(spot.transform.position);
            }, this.CreateSpotDropHandler(entity, dot, spot));
            // Clicking a spot selects its dot, which SelectDot ignores during an entity drag.
            spot.myClickDelegate = () => SelectDot(dot);
        }

        public override FixedSizeList<Spot> getDotSpots()
        {
            return this.spots;
        }

        /// <summary>
        /// Shows previews of the objects a spawn dot creates. The descriptor key is the animator
        /// name, "#", the current sequence name and, if there is a variant, "$" and the variant:
        /// "crate", "idle" and "red" give "crate#idle$red". Each createObject action of the named
        /// feature whose dot matches this dot adds one preview under the spot.
        /// </summary>
        public void AttachSpawnPreview(EntityBase entity, Spot spot, Str featureName, Dot dot)
        {
            AnimationComponent animationComponent = entity.getComponent<AnimationComponent>(AnimationComponent.Key);
            NameComponent nameComponent = entity.getComponent<NameComponent>(NameComponent.Key);

            string descriptorName = animationComponent.getAnimator().getName().String + "#" + animationComponent.getAnimator().getCurrentSequenceName(false);
            if (!Str.isNullOrEmpty(nameComponent.getVariant()))
                descriptorName = descriptorName + "$" + nameComponent.getVariant();

            GameObjectDescriptor gameObjectDescriptor = GameContext.Descriptions.getGameObjectDescriptor(Str.create(descriptorName));
            if (gameObjectDescriptor != null)
            {
                FeatureBase feature = gameObjectDescriptor.getFeature(featureName);
                if (feature != null)
                {
                    List<ActionBase> actionsByType = feature.getActionsByType(SystemStrings.str_createObject);
                    if (actionsByType != null && actionsByType.Count > 0)
                    {
                        for (int i = 0; i < actionsByType.Count; i++)
                        {
                            CreateObjectAction createObjectAction = actionsByType[i] as CreateObjectAction;
                            if (createObjectAction != null && createObjectAction.getDot() == dot.myData)
                            {
                                EntityBase createdEntity = createObjectAction.createNewEntity(false);
                                EntityObjectLink createdTransform = createdEntity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                                SelfFlipComponent selfFlipComponent = createdEntity.getComponent<SelfFlipComponent>(SelfFlipComponent.Key);
                                // With copy-flip set, each axis on which the source entity is
                                // mirrored also mirrors the preview.
                                if (createObjectAction.getCopyFlip())
                                {
                                    EntityObjectLink sourceTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                                    if (sourceTransform.getScaleX() < 0f)
                                        createdTransform.setScaleX(-createdTransform.getScaleX());
                                    if (sourceTransform.getScaleY() < 0f)
                                        createdTransform.setScaleY(-createdTransform.getScaleY());
                                }

                                MeshAnimator meshAnimator = (MeshAnimator) createdTransform.getObject();
                                spot.addChild(meshAnimator, default(Vector3), false);
                                // A preview with a SelfFlipComponent takes the dot's angle in
                                // radians directly. Any other preview picks the camera index
                                // nearest that angle.
                                if (selfFlipComponent != null)
                                    selfFlipComponent.setAngle(dot.myAngle * Mathf.Deg2Rad);
                                else
                                    meshAnimator.setCameraIndex(RotationComponent.cameraIndexOf(dot.myAngle * Mathf.Deg2Rad, meshAnimator.getCamerasCount()));

                                createdTransform.Z = -PositionHelper.getDepth(Vector3.zero, -0.01f);
                                meshAnimator.removeCollider();
                                // When the spot is destroyed, the preview entity is removed from
                                // the registry as well.
                                spot.addDestroyHandler(new HookHandler(() => GameContext.Entities.removeEntity(createdEntity)), null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like AttachSpawnPreview, but it always orients the preview by camera index and places it
        /// explicitly in depth. Its z is the grid-ground layer's world z plus the source entity's
        /// Z, the action's z offset and the dot's z.
        /// </summary>
        public void AttachTriggerPreview(EntityBase entity, Spot spot, Str featureName, Dot dot)
        {
            AnimationComponent animationComponent = entity.getComponent<AnimationComponent>(AnimationComponent.Key);
            NameComponent nameComponent = entity.getComponent<NameComponent>(NameComponent.Key);
            EntityObjectLink sourceTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);

            string descriptorName = animationComponent.getAnimator().getName().String + "#" + animationComponent.getAnimator().getCurrentSequenceName(false);
            if (!Str.isNullOrEmpty(nameComponent.getVariant()))
                descriptorName = descriptorName + "$" + nameComponent.getVariant();
            GameObjectDescriptor gameObjectDescriptor = GameContext.Descriptions.getGameObjectDescriptor(Str.create(descriptorName));
            if (gameObjectDescriptor != null)
            {
                FeatureBase feature = gameObjectDescriptor.getFeature(featureName);
                if (feature != null)
                {
                    List<ActionBase> actionsByType = feature.getActionsByType(SystemStrings.str_createObject);
                    for (int i = 0; i < actionsByType.Count; i++)
                    {
                        CreateObjectAction createObjectAction = (CreateObjectAction) actionsByType[i];
                        if (createObjectAction.getDot() == dot.myData)
                        {
                            EntityBase createdEntity = createObjectAction.createNewEntity(false);
                            EntityObjectLink createdTransform = createdEntity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                            if (createObjectAction.getCopyFlip())
                            {
                                if (sourceTransform.getScaleX() < 0f)
                                    createdTransform.setScaleX(-createdTransform.getScaleX());
                                if (sourceTransform.getScaleY() < 0f)
                                    createdTransform.setScaleY(-createdTransform.getScaleY());
                            }

                            MeshAnimator meshAnimator = (MeshAnimator) createdTransform.getObject();
                            spot.addChild(meshAnimator, default(Vector3), false);
                            meshAnimator.setCameraIndex(RotationComponent.cameraIndexOf(dot.myAngle * Mathf.Deg2Rad, meshAnimator.getCamerasCount()));
                            // With ground z 10, source Z -2, an offset of 0.5 and dot z 0, the
                            // preview is placed at z 8.5.
                            float previewZ = LevelObject.getLevelObject().GridgroundLayer.transform.position.z + sourceTransform.Z + createObjectAction.getZOffset() + dot.myPosition.z;
                            createdTransform.setPosition(new Vector3(0f, 0f, previewZ));
                            meshAnimator.removeCollider();
                            spot.addDestroyHandler(new HookHandler(() => GameContext.Entities.removeEntity(createdEntity)), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates only the spot of this dot and deactivates all others, then announces the dot.
        /// The constructor's listener stores it and shows its properties. Clicks during an entity
        /// drag are ignored.
        /// </summary>
        public void SelectDot(Dot dot)
        {
            if (isDragging)
                return;

            string spotName = dot.myId.ToString();
            for (int i = 0; i < spots.size(); i++)
            {
                if (spots.get(i).name == spotName)
                    spots.get(i).setActive(true);
                else
                    spots.get(i).setActive(false);
            }

            GameContext.EventBus.fireEvent(new DotSelectedEvent(dot));
        }

        public static void SetDotLocked(Dot dot, bool locked)
        {
            // While locked, dragging a spot leaves it in place and a drop does not change the
            // dot's position.
            dot.myIsLockMovingInEditor = locked;
        }

        public static bool IsDotLocked(Dot dot)
        {
            return dot.myIsLockMovingInEditor;
        }

        /// <summary>
        /// Builds the drop handler for a spot. It turns hover back on and, unless the dot is
        /// locked, copies the spot's local x and y into the dot, keeping the dot's z. It then
        /// announces the move, refreshes the frame, marks the level modified and updates the
        /// window. It writes no snapshot.
        /// </summary>
        public ActionCallback CreateSpotDropHandler(EntityBase entity, Dot dot, Spot spot)
        {
            return () =>
            {
                SelectionVisuals.SetHoverEnabled(entity, true);

                if (!IsDotLocked(dot))
                {
                    dot.myPosition = new Vector3(spot.transform.localPosition.x, spot.transform.localPosition.y, dot.myPosition.z);

                    GameContext.EventBus.fireEvent(new DotMovedEvent(dot));
                    spot.setFrame(GetSpotFrame(dot));
                    IsModified = true;
                    updateSelectedDotPosition();
                }
            };
        }

        /// <summary>
        /// Sets frame 3 on the level spot nearest to a world position; when no spot is found (index
        /// -1), nothing changes.
        /// </summary>
        public void HighlightNearestSpot(Vector3 pos)
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                int spotIndex = levelObject.findNearestSpotIndex(pos);
                if (spotIndex != -1)
                    levelObject.getSpots().get(spotIndex).getComponent<ButtonComponent>(ButtonComponent.Key).createdAnimator.setFrame(3);
            }
        }

        /// <summary>
        /// Moves to the next level, wrapping back to 1 after the last one. The total is the main,
        /// bonus and map level counts added together, so with 30 levels, level 30 goes to 1.
        /// </summary>
        public static void NextLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null)
                return;

            int levelNum = levelObject.getLevelNum() + 1;
            if (levelNum > GameRules.getMainLevelCount() + GameRules.getBonusLevelCount() + GameRules.getMapLevelCount())
                levelNum = 1;

            SceneUtil.loadLevel(levelNum);
        }

        /// <summary>
        /// Moves to the previous level, wrapping from 1 to the last level: with 30 levels, level 1
        /// goes to 30.
        /// </summary>
        public static void PreviousLevel()
        {
            LevelObject levelObject = LevelObject.getLevelObject();
            if (levelObject == null)
                return;

            int levelNum = levelObject.getLevelNum() - 1;
            if (levelNum < 1)
                levelNum = GameRules.getMainLevelCount() + GameRules.getBonusLevelCount() + GameRules.getMapLevelCount();

            SceneUtil.loadLevel(levelNum);
        }

        public void updateSelectedDotPosition()
        {
            editorWindow.updateSelectedDotPosition();
        }

        //Сохраняет выделенную конструкцию по имени
        //name - имя, которое мы вводим в InputField
        //parts - сущности, которые мы сохраняем
        private void SaveComposite(List<EditablePart> parts, string name)
        {
            // The base defaults to the first part with suffix "0". The first part for which
            // isNotConstructionPart is false replaces it, suffixed with its own index. For parts
            // [rock, beam] where only beam counts, the base is "beam1", matching the unique part
            // names built below.
            EditablePart basePart = parts[0];
            string baseName = basePart.getComponent<NameComponent>(NameComponent.Key).getName() + "0";
            for (int i = 0; i < parts.Count; i++)
            {
                if (!parts[i].getComponent<NameComponent>(NameComponent.Key).isNotConstructionPart())
                {
                    baseName = parts[i].getComponent<NameComponent>(NameComponent.Key).getName().ToString() + i;
                    basePart = parts[i];
                    break;
                }
            }

            AnimatorSerializer animatorSerializer = new AnimatorSerializer(Str.Empty, AnimatorType.meshAnimator);
            AnimatorObjectSerializer objectSerializer = new AnimatorObjectSerializer(Str.create(name), "composite", true, false);
            animatorSerializer.addObject(objectSerializer);
            objectSerializer.Serializer.add("base", baseName);
            MeshAnimator meshAnimator = basePart.getComponent<AnimationComponent>(AnimationComponent.Key).getAnimator();
            // The single sequence takes its name from the base part's default sequence and runs at
            // 30 frames per second.
            AnimatorSequenceSerializer sequenceSerializer = new AnimatorSequenceSerializer(objectSerializer, meshAnimator.getSequenceName(meshAnimator.getDefaultSequence()).ToString(), 30);
            objectSerializer.addSequence(sequenceSerializer);
            JsonSerializer.Array keyframes = sequenceSerializer.Serializer.addArray("keyframes", null);
            // Each part is added under a unique name made of its name plus its list index, with a
            // keyframe that places it relative to the base part.
            for (int i = 0; i < parts.Count; i++)
            {
                Str partName = parts[i].getComponent<NameComponent>(NameComponent.Key).getName();
                string uniqueName = partName.ToString() + i;
                AnimatorPartSerializer animatorPartSerializer = new AnimatorPartSerializer((parts[i].getComponent<AnimationComponent>(AnimationComponent.Key)?.getAnimator().getName() ?? partName).ToString(), uniqueName, PartTypeEnum.normal);
                objectSerializer.addPart(animatorPartSerializer);
                JsonSerializer item = keyframes.addItem();
                CreateKeyFrame(parts[i], basePart, Str.create(uniqueName)).serialize(item);
            }

            AnimatorFrameSerializer frameSerializer = new AnimatorFrameSerializer();
            frameSerializer.PX = 0.15953541f;
            frameSerializer.PY = -0.019502997f;
            frameSerializer.W = 1f;
            frameSerializer.H = 1f;
            frameSerializer.U = 0f;
            frameSerializer.V = 0f;
            frameSerializer.CU = 1f;
            frameSerializer.CV = 1f;
            sequenceSerializer.addFrame(frameSerializer);
            string path = "Assets/Resources/Common/Animation/custom/createdInEditor/" + name + "MA.txt";
            // An existing file with this name is overwritten; the error log only reports it.
            if (File.Exists(path))
                Debug.LogError("Файл " + name + " уже существует. Файл перезаписан");

            animatorSerializer.writeToFile(path, true);
            Debug.Log("Файл сохранен в " + path);

            // These fields are added to the serializer after writeToFile, just before it is
            // registered with the animator registry and the object list is refreshed.
            objectSerializer.Serializer.add("ver", "1.0");
            objectSerializer.Serializer.add("format", "meshAnimator");
            // The category is copied from the serializer's "t" entry and falls back to an empty
            // string.
            objectSerializer.Serializer.add("category", objectSerializer.Serializer.getString("t", ""));
            AnimatorRegistry.registerNewObject(objectSerializer.Serializer, null, false);
            AnimatorImporter.importAnimation(false);
            editorWindow.updateObjectsDropDownList();
        }

        /// <summary>
        /// Describes one part as a keyframe. The base part gets a zero offset and every other part
        /// its position minus the base's: a base at (1, 2, 0) and a part at (3, 2, -1) give (2, 0,
        /// -1). Scale, angles, colour, play state, visibility and a non-default frame rate are
        /// stored as they are.
        /// </summary>
        private KeyFrame CreateKeyFrame(EditablePart part, EditablePart basePart, Str partName)
        {
            KeyFrame keyFrame = new KeyFrame();
            EntityObjectLink entityTransform = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            BaseObject object2d = entityTransform.getObject();
            keyFrame.myPart = object2d;
            keyFrame.myPartName = partName;
            AnimationComponent animationComponent = part.getComponent<AnimationComponent>(AnimationComponent.Key);
            if (animationComponent != null)
            {
                MeshAnimator meshAnimator = animationComponent.getAnimator();
                keyFrame.myFrame = 0;
                keyFrame.mySequence = meshAnimator.getCurrentSequenceName(false);
                keyFrame.myCamera = meshAnimator.getCameraIndex();
            }

            KeyParameter.TransformParameter transformParameter = new KeyParameter.TransformParameter();
            Vector3 offset = Vector3.zero;
            // Parts are compared by reference, so only the chosen base entity gets the zero
            // offset.
            if (part != basePart)
            {
                Vector3 basePosition = basePart.getComponent<EntityObjectLink>(EntityObjectLink.Key).getPosition();
                offset = entityTransform.getPosition() - basePosition;
            }

            transformParameter.X = offset.x;
            transformParameter.Y = offset.y;
            transformParameter.Z = offset.z;
            transformParameter.ScaleX = entityTransform.getScaleX();
            transformParameter.ScaleY = entityTransform.getScaleY();
            transformParameter.Angle = entityTransform.getAngle();
            transformParameter.XZAngle = entityTransform.getAngleXZ();
            keyFrame.addTweenParameters(transformParameter);
            Vector4 hsba = object2d.rendererHolder.getHSBA();
            Vector4 rgbt = object2d.rendererHolder.getRGBT();
            KeyParameter.ColorParameter colorParameter = new KeyParameter.ColorParameter();
            colorParameter.Hue = hsba.x;
            colorParameter.Saturation = hsba.y;
            colorParameter.Brightness = hsba.z;
            colorParameter.Alpha = hsba.w;
            colorParameter.RedTint = rgbt.x;
            colorParameter.GreenTint = rgbt.y;
            colorParameter.BlueTint = rgbt.z;
            colorParameter.Tint = rgbt.w;
            colorParameter.IsBlending = object2d.rendererHolder.IsBlending;
            keyFrame.addTweenParameters(colorParameter);
            keyFrame.myCommands = new FixedSizeList<KeyFrameCommand>(8);
            // Parts without an ActiveComponent get neither a play nor a stop command.
            ActiveComponent activeComponent = part.getComponent<ActiveComponent>(ActiveComponent.Key);
            if (activeComponent != null)
            {
                if (activeComponent.isActive())
                    keyFrame.myCommands.put(new PlayCommand());
                else
                    keyFrame.myCommands.put(new StopCommand());
            }

            if (object2d.Visible)
                keyFrame.myCommands.put(new VisibleCommand(true));
            else
                keyFrame.myCommands.put(new VisibleCommand(false));
            // A frame-rate command is added only when the part's sequence differs from the 30
            // frames per second used for the composite's sequence.
            if (animationComponent != null && animationComponent.getAnimator().getCurrentSequence().myFPS != 30f)
                keyFrame.myCommands.put(new SetFPSCommand((int) animationComponent.getAnimator().getCurrentSequence().myFPS));
            JsonSerializer serializer = new JsonSerializer();
            keyFrame.serialize(serializer);
            return keyFrame;
        }

        /// <summary>
        /// Clears the selection when a click in edit mode hits nothing or is not a left-button
        /// click. Clicks with Alt or Ctrl held are left alone so those gestures keep the selection.
        /// </summary>
        private void OnMouseClick(MouseClickEvent evt)
        {
            if (!GameContext.isEditMode() || IsBusy)
                return;

            if (GameContext.Ui.isAnyAltPressed() || GameContext.Ui.isAnyControlPressed())
                return;

            if (GameContext.Ui.isRaycastHitsEmpty() || !evt.isLeftButtonClick)
                SelectionSet.RemoveAll(this, true);
        }

        /// <summary>
        /// Selects the entities whose world position falls inside the rubber band, comparing in
        /// viewport coordinates. Without Shift the selection is replaced; with Shift each entity
        /// inside the band is toggled. Empty bands and bands drawn with Ctrl held do nothing.
        /// </summary>
        private void OnRubberBandSelection(RubberBandSelectionEvent evt)
        {
            if (!GameContext.isEditMode() || IsBusy)
                return;

            if (evt.bounds.size.x == 0f && evt.bounds.size.y == 0f || GameContext.Ui.isAnyControlPressed())
                return;

            bool isShiftPressed = GameContext.Ui.isAnyShiftPressed();
            if (!isShiftPressed)
                SelectionSet.RemoveAll(this, true);

            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject == null)
                return;

            for (int i = 0; i < GameRules.getLayerCount(); i++)
            {
                List<EditablePart> entities = levelObject.getEntities(i);
                for (int j = 0; j < entities.Count; j++)
                {
                    EditablePart entity = entities[j];
                    EntityObjectLink entityTransform = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);

                    // Only the entity's position is tested, so an entity whose centre lies outside
                    // the band is not selected even if it overlaps it.
                    if (evt.bounds.Contains(GameContext.getCamera().WorldToViewportPoint(entityTransform.getObject().transform.position)))
                    {
                        if (isShiftPressed)
                        {
                            if (SelectionSet.Contains(entity))
                                SelectionSet.Remove(entity, this, false);
                            else
                                SelectionSet.Add(entity, this, false, false);
                        }
                        else if (!SelectionSet.Contains(entity))
                            SelectionSet.Add(entity, this, false, false);
                    }
                }
            }

            // The selection display is refreshed once after the whole pass rather than for each
            // entity.
            OnSelectionChanged(false);
        }

        /// <summary>
        /// Runs as the scheduled highlight job and acts only on a single selection. Entities that
        /// have a ButtonComponent are skipped. For the others, the blocker dot's position is used
        /// if the entity has one, otherwise the position getDotPosition returns for null.
        /// </summary>
        private void ShowNearestSpotForSelection()
        {
            if (SelectionSet.GetCount() == 1)
            {
                EntityBase selectedEntity = SelectionSet.GetSingle();
                if (selectedEntity.getComponent<ButtonComponent>(ButtonComponent.Key) != null)
                    return;

                if (DotComponent.findDot(selectedEntity, SystemStrings.str_blocker) != null)
                {
                    HighlightNearestSpot(DotComponent.getDotPosition(selectedEntity, SystemStrings.str_blocker));
                    return;
                }

                HighlightNearestSpot(DotComponent.getDotPosition(selectedEntity, null));
            }
        }
    }
}
