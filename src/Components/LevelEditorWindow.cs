/*
 * Runs the level editor's window: explicitOnCreated builds it once from a layout file, then
 * showNow and close show and hide it over each level. Buttons, checkboxes and shortcut actions
 * switch the mode and category, freeze or hide the active layer, or call the level editor that
 * SceneUtil returns. The selection set is the shared state: Rebuild reads its single entity and
 * stacks the property panels that fit it, while Update and the update methods keep the transform
 * and dot labels in step with it. Panels are made once under one Properties object and reused;
 * each is refreshed or bound before it is added to the stack.
 */
using System.Collections.Generic;
using UnityEngine;

using A;
using ComponentStack;
using ControlFlowNodes;
using Events;
using LevelLayers;
using ni.animation;
using ni.game.based;
using ni.game.based.text;
using ni.game.spots;
using ni.ui;
using ni.ui.shortcuts;
using ni.utils.str;

namespace Components
{
    /// <summary>
    /// The ModeButton toggles between these two. Layers mode shows the layer label and the freeze
    /// and hide checkboxes; Objects mode shows the objects list instead.
    /// </summary>
    public enum EditorMode
    {
        Layers,
        Objects
    }

    /// <summary>
    /// The CategoryButton cycles through these in declaration order. The modulo 3 in its listener
    /// counts these members.
    /// </summary>
    public enum SelectedObjectCategory
    {
        Selection,
        Decorations,
        Spots
    }

    /// <summary>
    /// The level editor's window: mode and category, the selection's name, the objects list
    /// (spot types in the Spots category, animations otherwise), the active layer's panel, the
    /// transform and dot labels, a hover popup and the stack of property panels for a single
    /// selected entity.
    /// </summary>
    public class LevelEditorWindow : ComponentStackWindow
    {
        private static readonly Str myLayoutNid = Str.create("Data/Windows/LevelEditorWindow");
        /// <summary>
        /// Entry 0 of the objects list. getSelectedObjectName treats index 0 as no choice, so this
        /// text is never returned as an object name.
        /// </summary>
        private static readonly Str myNoObjectStr = Str.create("<< Select object >>");
        /// <summary>
        /// Local position of the Properties object, the parent of every panel.
        /// </summary>
        private static readonly Vector3 myPropertiesPosition = new Vector3(4.6f, 1.2f, 0f);

        private EditorMode myMode = EditorMode.Layers;
        private SelectedObjectCategory myCategory = SelectedObjectCategory.Selection;
        /// <summary>
        /// Mirrors the dropdown entries by index: entry 0 is the placeholder, the rest are spot
        /// type names in the Spots category or animator names otherwise.
        /// </summary>
        private readonly List<Str> myObjectNames = new List<Str>();

        private UIWindowBaseObject myLayout;
        private TextObjectTMP myModeLabel;
        private TextObjectTMP mySelectionLabel;
        private TextObjectTMP myTransformLabel;
        private TextObjectTMP myDotLabel;
        private TextObjectTMP myPopupLabel;
        private TextObjectTMP myLayerLabel;
        private NICheckbox myFreezeCheckbox;
        private NICheckbox myHideCheckbox;
        private DropDownList myObjectsList;

        private BaseObject myProperties;
        private DotListComponent myDotList;
        private GlobalDotPanel myGlobalDot;
        private LayerComponent myLayerPanel;
        private ScaleComponent myScalePanel;
        private DescriptorIndicatorPanel myDescriptorPanel;

        /// <summary>Builds the window once; LevelEditor calls it right after creating it.</summary>
        public void explicitOnCreated()
        {
            myLayout = GameContext.Ui.createAsControl<UIWindowBaseObject>("LevelEditorLayout");
            myLayout.loadFromFile(myLayoutNid);
            addChild(myLayout);

            // These lookups run after the layout is added as a child, and they find the controls
            // by the names given in the layout file.
            myModeLabel = getChildByName<TextObjectTMP>("ModeLabel");
            mySelectionLabel = getChildByName<TextObjectTMP>("SelectionLabel");
            myTransformLabel = getChildByName<TextObjectTMP>("TransformLabel");
            myDotLabel = getChildByName<TextObjectTMP>("DotLabel");
            myPopupLabel = getChildByName<TextObjectTMP>("PopupLabel");
            myLayerLabel = getChildByName<TextObjectTMP>("LayerLabel");
            myFreezeCheckbox = getChildByName<NICheckbox>("FreezeLayerCheckbox");
            myHideCheckbox = getChildByName<NICheckbox>("HideLayerCheckbox");
            myObjectsList = getChildByName<DropDownList>("ObjectsList");

            getChildByName<NIButton>("ModeButton").addListener(b =>
            {
                myMode = myMode == EditorMode.Layers ? EditorMode.Objects : EditorMode.Layers;
                showMode();
            });
            // Wraps around after the last category, e.g. Spots is 2, (2 + 1) % 3 is 0, which gives
            // Selection.
            getChildByName<NIButton>("CategoryButton").addListener(b =>
                setCategory((SelectedObjectCategory) (((int) myCategory + 1) % 3)));
            getChildByName<NIButton>("PreviousLevelButton").addListener(b => LevelEditor.PreviousLevel());
            getChildByName<NIButton>("NextLevelButton").addListener(b => LevelEditor.NextLevel());
            myFreezeCheckbox.addListener(b => onLayerStateChanged());
            myHideCheckbox.addListener(b => onLayerStateChanged());
            NICheckbox border = getChildByName<NICheckbox>("BorderCheckbox");
            // The lambda reads the captured checkbox, so the border follows the box's state after
            // each click.
            border.addListener(b => SceneUtil.getLevelEditor().SetBorderVisible(border.isChecked()));
            // The editor's actions that keys run (bindings in Data/Shortcuts); the new object is the one chosen in the list.
            Condition open = () => SceneUtil.getLevelEditor() != null;
            // This action is enabled only while the editor is open and a real object is chosen, so
            // CreateEntityAtMouse never gets the null that stands for no choice.
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.create.at.mouse"), () => SceneUtil.getLevelEditor().CreateEntityAtMouse(getSelectedObjectName()),
                () => open() && getSelectedObjectName() != null, false);
            // The temp-level actions need only an open editor.
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.temp.save"), () => SceneUtil.getLevelEditor().SaveTempLevel(), open, false);
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.temp.load"), () => SceneUtil.getLevelEditor().LoadTempLevel(), open, false);
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.temp.delete"), () => SceneUtil.getLevelEditor().DeleteTempLevel(), open, false);

            // The Properties object must exist before the addPanel calls, because each panel is
            // added as its child.
            myProperties = BaseObject.createObject<BaseObject>();
            myProperties.name = "Properties";
            addChild(myProperties, myPropertiesPosition);
            myDotList = addPanel<DotListComponent>();
            myGlobalDot = addPanel<GlobalDotPanel>();
            myLayerPanel = addPanel<LayerComponent>();
            myScalePanel = addPanel<ScaleComponent>();
            myDescriptorPanel = addPanel<DescriptorIndicatorPanel>();

            // Folding or unfolding any panel rebuilds the whole stack from the top.
            listenEvents<FoldedEvent>(e => refreshProperties());
            listenEvents<UnfoldedEvent>(e => refreshProperties());

            // The list is filled before showMode sets its visibility, and the popup starts hidden.
            updateObjectsDropDownList();
            showMode();
            closePopups();
        }

        /// <summary>A panel of the stack; its area and its folded bar take the clicks on them, so none reaches the level behind.</summary>
        private T addPanel<T>() where T : FoldableComponent
        {
            T panel = BaseObject.createObject<T>();
            myProperties.addChild(panel);
            foreach (UIWindowBaseObject area in panel.GetComponentsInChildren<UIWindowBaseObject>(true))
            {
                Vector2 size = area.getWindowSize();
                area.setSize(size.x, size.y);
                // The hover collider's center is then moved down by half the height. For example,
                // an area 3 units high gets its box centered at y -1.5.
                area.addCollider(null);
                ((BoxCollider) area.getHoverCollider()).center = new Vector3(0f, -size.y / 2f, 0f);
            }
            // Panels stay inactive until Rebuild adds the ones that apply.
            panel.setActive(false);
            return panel;
        }

        /// <summary>Shows the window over a level the editor (re)opens, with no selection, so no panel of the level before stays.</summary>
        public void showNow()
        {
            setActive(true);
            showMode();
            // Clearing also blanks the selection, transform and dot labels, because the selection
            // is empty at this point.
            clearProperties();
        }

        public void close()
        {
            // The popup and the panels are cleared before the window hides, so none of them shows
            // when it opens again.
            closePopups();
            clearProperties();
            setActive(false);
        }

        public EditorMode GetMode()
        {
            return myMode;
        }

        public SelectedObjectCategory getCategory()
        {
            return myCategory;
        }

        public void setCategory(SelectedObjectCategory i_category)
        {
            // The list changes only when entering or leaving Spots, since the other two categories
            // share the animator names. For example, Selection to Decorations keeps the list and
            // its choice.
            bool listChanged = (i_category == SelectedObjectCategory.Spots) != (myCategory == SelectedObjectCategory.Spots);
            myCategory = i_category;
            if (listChanged)
            {
                updateObjectsDropDownList();
            }
            showMode();
        }

        private void showMode()
        {
            // The label reads, for example, "Objects | Spots".
            myModeLabel.setTextAsIs(myMode + " | " + myCategory);
            myObjectsList.setActive(myMode == EditorMode.Objects);
            myLayerLabel.setActive(myMode == EditorMode.Layers);
            myFreezeCheckbox.setActive(myMode == EditorMode.Layers);
            myHideCheckbox.setActive(myMode == EditorMode.Layers);
            // The layer label and the checkboxes are refreshed on every mode or category change.
            RefreshLayerPanel();
        }

        /// <summary>The object chosen in the objects list, or null while none is chosen.</summary>
        public Str getSelectedObjectName()
        {
            int i = myObjectsList.getSelectedItemIndex();
            // Index 0, the placeholder, and any index outside the names, such as -1, give null.
            return i > 0 && i < myObjectNames.Count ? myObjectNames[i] : null;
        }

        public void updateObjectsDropDownList()
        {
            // The old choice is read before the list is rebuilt, so it stays chosen if the new
            // list still has it.
            Str selected = getSelectedObjectName();
            myObjectNames.Clear();
            myObjectNames.Add(myNoObjectStr);
            myObjectNames.AddRange(myCategory == SelectedObjectCategory.Spots ? EELevelObject.getSpotTypeNames() : AnimatorRegistry.getNames());
            myObjectsList.initialize(myObjectNames);
            // A missing or absent name gives -1 and falls back to 0, the placeholder. A name found
            // at index 0 would be the placeholder itself, so that also maps to 0.
            int index = selected == null ? -1 : myObjectNames.IndexOf(selected);
            myObjectsList.setSelectedItemIndex(index > 0 ? index : 0);
        }

        /// <summary>Applies the level's saved frozen and hidden layers and shows the active layer.</summary>
        public void refreshLayers()
        {
            LayerManager.LoadLayerState();
            RefreshLayerPanel();
        }

        public void RefreshLayerPanel()
        {
            int layer = LayerManager.GetActiveLayer();
            myLayerLabel.setTextAsIs("Layer " + layer);
            myFreezeCheckbox.setChecked(LayerManager.IsLayerFrozen(layer));
            // The hide box shows the inverse of the layer's visibility.
            myHideCheckbox.setChecked(! LayerManager.IsLayerVisible(layer));
        }

        /// <summary>Freezes or hides the active layer as the boxes say and keeps it for this level.</summary>
        private void onLayerStateChanged()
        {
            int layer = LayerManager.GetActiveLayer();
            // The preference keys are per level and per layer. For example, level 3 and layer 1
            // give Level3_FreezeLayer1 and Level3_HideLayer1.
            string prefix = "Level" + LevelObject.getLevelObject().getLevelNum();
            LayerManager.SetLayerFrozen(layer, myFreezeCheckbox.isChecked());
            LayerManager.SetLayerVisible(layer, ! myHideCheckbox.isChecked());
            Preferences.setBool(prefix + "_FreezeLayer" + layer, myFreezeCheckbox.isChecked(), true);
            Preferences.setBool(prefix + "_HideLayer" + layer, myHideCheckbox.isChecked(), true);
            // A frozen or hidden layer loses its entities from the selection.
            if (myFreezeCheckbox.isChecked() || myHideCheckbox.isChecked())
            {
                SelectionSet.RemoveLayer(layer, SceneUtil.getLevelEditor(), true);
            }
        }

        public void refreshProperties()
        {
            Rebuild();
        }

        public void clearProperties()
        {
            ClearChildren();
            // The stacking offset is reset so the next panel starts at the top of the Properties
            // object.
            currentY = 0f;
            mySelectionLabel.setTextAsIs(string.Empty);
            updateTransformProperty();
            updateSelectedDotPosition();
        }

        /// <summary>Stacks the panels that apply to the single selected entity; none for several or none.</summary>
        public override void Rebuild()
        {
            base.Rebuild();
            // currentY is reset after the base rebuild, so the panels stack from 0 on each
            // rebuild.
            currentY = 0f;
            int count = SelectionSet.GetCount();
            EditablePart entity = SelectionSet.GetSingle();
            // The label shows the entity's name for one selection and "N selected" for several,
            // e.g. "3 selected". It is empty for no selection.
            mySelectionLabel.setTextAsIs(entity != null ? getEntityName(entity) : count > 1 ? count + " selected" : string.Empty);
            updateTransformProperty();
            updateSelectedDotPosition();
            // With several selected entities or none, only the labels are updated and no panel is
            // stacked.
            if (entity == null) return;

            DotComponent dots = entity.getComponent<DotComponent>(DotComponent.Key);
            if (dots != null)
            {
                // The dots are copied to a List so that Contains can check that the editor's
                // selected dot belongs to this entity.
                List<Dot> list = getDotList(dots);
                myDotList.RefreshDots(list);
                AddComponent(myDotList);

                Dot selectedDot = SceneUtil.getLevelEditor() != null ? SceneUtil.getLevelEditor().selectedDot : null;
                // The global dot panel appears only when the selected dot is one of this entity's
                // dots, and it follows the dots list in the stack.
                if (selectedDot != null && list.Contains(selectedDot))
                {
                    myGlobalDot.Bind(selectedDot);
                    AddComponent(myGlobalDot);
                }
            }
            // Each panel's Refresh returns whether it applies to the entity, and only then is the
            // panel stacked.
            if (myLayerPanel.Refresh(entity))
            {
                AddComponent(myLayerPanel);
            }
            if (myScalePanel.Refresh(entity))
            {
                AddComponent(myScalePanel);
            }
            // Only entities with an animator get the descriptor panel.
            if (entity.getComponent<AnimationComponent>(AnimationComponent.Key) != null)
            {
                myDescriptorPanel.Refresh();
                AddComponent(myDescriptorPanel);
            }
        }

        /// <summary>
        /// Copies the DotList by index, in its order, into a new List.
        /// </summary>
        private static List<Dot> getDotList(DotComponent i_dots)
        {
            List<Dot> list = new List<Dot>();
            for (int i = 0; i < i_dots.getDots().size(); ++i)
            {
                list.Add(i_dots.getDots().get(i));
            }
            return list;
        }

        private static string getEntityName(EditablePart i_entity)
        {
            NameComponent name = i_entity.getComponent<NameComponent>(NameComponent.Key);
            // Gives an empty name for an entity without a NameComponent.
            return name != null ? name.getName().ToString() : string.Empty;
        }

        public void updateTransformProperty()
        {
            EditablePart entity = SelectionSet.GetSingle();
            EntityObjectLink link = entity != null ? entity.getComponent<EntityObjectLink>(EntityObjectLink.Key) : null;
            LayerData layer = entity != null ? entity.getComponent<LayerData>(LayerData.Key) : null;
            // The label reads, for example, "x 1.50  y -2.00  z 0.00  layer 2". It is empty
            // without a single selection or an object link, and "layer" is left out when there is
            // no LayerData.
            myTransformLabel.setTextAsIs(link != null ? "x " + link.X.ToString("0.00") + "  y " + link.Y.ToString("0.00") + "  z " + link.Z.ToString("0.00")
                + (layer != null ? "  layer " + layer.myLayerIndex : string.Empty) : string.Empty);
        }

        /// <summary>Keeps the transform label and the layer spin up to date while the selection moves or changes layer (keys) and order.</summary>
        private void Update()
        {
            updateTransformProperty();
            // The layer panel is refreshed only while it is shown for a single selection, so it
            // follows layer and order changes made with keys.
            if (SelectionSet.GetSingle() != null && myLayerPanel.isActive())
            {
                myLayerPanel.Refresh(SelectionSet.GetSingle());
            }
        }

        public void updateSelectedDotPosition()
        {
            LevelEditor editor = SceneUtil.getLevelEditor();
            // The dot label is shown only with a single selection, even while the editor still
            // holds a selected dot.
            Dot dot = editor != null && SelectionSet.GetSingle() != null ? editor.selectedDot : null;
            myDotLabel.setTextAsIs(dot != null ? "dot " + dot.myId + "  x " + dot.myPosition.x.ToString("0.00") + "  y " + dot.myPosition.y.ToString("0.00") : string.Empty);
            // The global dot panel is rebound only while it is shown, so its fields follow the dot
            // as it moves.
            if (dot != null && myGlobalDot.isActive())
            {
                myGlobalDot.Bind(dot);
            }
        }

        /// <summary>A dot became global or local: the dots list, the dot label and the global dot panel show it again.</summary>
        public void notifyDataChangeOnAnyDot()
        {
            EditablePart entity = SelectionSet.GetSingle();
            DotComponent dots = entity != null ? entity.getComponent<DotComponent>(DotComponent.Key) : null;
            // The dots list is refreshed only when the selection has dots, while the dot label is
            // updated in every case.
            if (dots != null)
            {
                myDotList.RefreshDots(getDotList(dots));
            }
            updateSelectedDotPosition();
        }

        /// <summary>The mouse came over an entity: the popup shows its name and layer.</summary>
        public void onEntityClicked(EditablePart i_entity)
        {
            LayerData layer = i_entity.getComponent<LayerData>(LayerData.Key);
            // The popup reads, for example, "Crate (layer 2)". Without LayerData it shows only the
            // name.
            myPopupLabel.setTextAsIs(getEntityName(i_entity) + (layer != null ? " (layer " + layer.myLayerIndex + ")" : string.Empty));
            myPopupLabel.setActive(true);
        }

        public void closePopups()
        {
            // Hiding the popup label is all that closing the popups does.
            myPopupLabel.setActive(false);
        }
    }
}
