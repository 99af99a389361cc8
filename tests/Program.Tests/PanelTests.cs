/*
 * Exercises the level editor's property panels through the shared Game helpers. openEditor resets
 * the editor, game time, level object and active layer, boots, plays level 1 and opens the editor
 * through its shortcut action, and each test then selects entities or dots and asserts on the
 * panels. stack reports the shown panels top to bottom with their local y, so layout rules appear
 * as numbers: an unfolded ScaleComponent takes 1.0, its folded bar 0.3, and GlobalDotPanel 1.6.
 * Some clicks call onLBClick directly and others go through ClickAt, so pointer routing is tested
 * only where it matters.
 */
using System;
using System.IO;
using System.Linq;
using A;
using Components;
using ControlFlowNodes;
using Events;
using LevelLayers;
using ni.game.based;
using ni.game.based.text;
using ni.game.spots;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Widgets;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
/// <summary>
/// Same xUnit collection as the map tests, so none of them run in parallel over the shared editor
/// and level state.
/// </summary>
[Collection("Game")]
public class PanelTests {
    /// <summary>Boots, plays level 1 and opens the editor by its boot action, with layer 0 unfrozen.</summary>
    static LevelEditor openEditor(bool clearPrefs = true) {
        // Passing false keeps stored preferences, which is how the fold test checks that a folded
        // panel stays folded over a restart.
        if (clearPrefs) PlayerPrefs.DeleteAll();
        // The static editor, time, level and layer state is reset before booting so nothing
        // carries over from an earlier test.
        ResetLevelEditor();
        GameTime.setEnabled(true);
        LevelObject.setLevelObject(null);
        LayerManager.SetActiveLayer(0, false);
        Boot(3);
        GameContext.getBoot().playLevel("1");
        Frames(3);
        // The action must report true, otherwise the editor did not open and the finds below would
        // find nothing.
        Assert.True(GameContext.Shortcuts.runAction(Str.create("editor.open")));
        Frames(2);
        // The checkbox toggles, so it is clicked only when the layer is frozen, which leaves layer
        // 0 unfrozen in either case.
        if (LayerManager.IsLayerFrozen(0)) find<NICheckbox>("FreezeLayerCheckbox").onLBClick();
        return SceneUtil.getLevelEditor();
    }

    /// <summary>
    /// Looks only under the editor window, so objects of the same name elsewhere in the scene are
    /// not found.
    /// </summary>
    static T find<T>(string name) where T : Component => LevelEditor.editorWindow.getChildByName<T>(name);
    /// <summary>
    /// Uses LINQ First, which throws when no entity on that layer has a view of that name.
    /// </summary>
    static EditablePart entity(int layer, string name) => Level.getEntities(layer).First(e => View(e).name == name);
    /// <summary>
    /// Calls the view's handler directly, so this selects without any pointer hit test.
    /// </summary>
    static void click(EditablePart e) => View(e).onLBClick();

    /// <summary>The shown panels, top to bottom, with their y.</summary>
    static string stack() => string.Join(" ", find<BaseObject>("Properties").GetComponentsInChildren<FoldableComponent>()
        .OrderByDescending(p => p.transform.localPosition.y).Select(p => p.GetType().Name + "@" + p.transform.localPosition.y.ToString("0.0")));

    /// <summary>
    /// Items are named after the list plus "_Item" and the index, for example DotsList_Item2, and
    /// the list is opened first.
    /// </summary>
    static void choose(DropDownList list, int item) {
        list.onLBClick();
        list.getChildByName<NIButton>(list.name + "_Item" + item).onLBClick();
    }

    static Color indicator(string name) => find<MeshAnimatorObject>(name).myMeshAnimator.rendererHolder.getColor();

    [Fact]
    public void OneSelectedEntityStacksItsPanelsSeveralOrNoneShowNone() {
        LevelEditor editor = openEditor();
        click(entity(0, "house"));
        // The spacing encodes panel heights: 0.6 each for the first two panels and 1.0 for the
        // unfolded ScaleComponent.
        Assert.Equal("DotListComponent@0.0 LayerComponent@-0.6 ScaleComponent@-1.2 DescriptorIndicatorPanel@-2.2", stack());

        // A rubber band over the rect (0,0,1,1) picks up more than one entity, and a multiple
        // selection shows no panels.
        GameContext.EventBus.fireEvent(new RubberBandSelectionEvent(new Rect(0f, 0f, 1f, 1f)));
        Assert.True(SelectionSet.GetCount() > 1);
        Assert.Equal("", stack());

        click(entity(0, "house"));
        SelectionSet.RemoveAll(editor, true);
        Assert.Equal("", stack());
    }

    [Fact]
    public void FoldedPanelIsReplacedByItsBarKeepsTheStateOverARestartAndUnfolds() {
        openEditor();
        click(entity(0, "house"));
        ScaleComponent scale = find<ScaleComponent>("ScaleComponent");
        scale.getChildByName<NIButton>("FoldingButton").onLBClick();
        FoldedPanel bar = scale.getChildByName<FoldedPanel>("LabelComponent_Folded");
        Assert.True(bar.isActiveDeeply());
        Assert.False(scale.getChildByName<UIWindowBaseObject>("LabelComponent").isActiveDeeply());
        // Folded, ScaleComponent takes 0.3 instead of 1.0, so the indicator panel moves up from
        // -2.2 to -1.5.
        Assert.Equal("DotListComponent@0.0 LayerComponent@-0.6 ScaleComponent@-1.2 DescriptorIndicatorPanel@-1.5", stack());

        openEditor(false);
        click(entity(0, "house"));
        scale = find<ScaleComponent>("ScaleComponent");
        Assert.True(scale.getChildByName<FoldedPanel>("LabelComponent_Folded").isActiveDeeply());

        scale.getChildByName<NIButtonMesh>("UnfoldingButton").onLBClick();
        // Unfolding writes false to the fold preference, and the layout returns to its unfolded
        // positions.
        Assert.False(Preferences.getBool("LabelComponent_Folded", true));
        Assert.True(scale.getChildByName<UIWindowBaseObject>("LabelComponent").isActiveDeeply());
        Assert.Equal("DotListComponent@0.0 LayerComponent@-0.6 ScaleComponent@-1.2 DescriptorIndicatorPanel@-2.2", stack());
    }

    [Fact]
    public void DotsListNamesTheDotsAndChoosingSelectsADotOrTheEntity() {
        LevelEditor editor = openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        DropDownList list = find<DropDownList>("DotsList");
        Dot light = house.getComponent<DotComponent>(DotComponent.Key).getDots().get(1);
        // Item 0 stands for the entity itself, so item 2 is the dot at index 1, labelled with its
        // name, its hidden mark and its id.
        Assert.Equal("light (hidden) id#" + light.myId, list.getChildByName<NIButton>("DotsList_Item2").getChildByName<TextObjectTMP>("Label").getText());

        choose(list, 2);
        Assert.Same(light, editor.selectedDot);
        Assert.Contains("GlobalDotPanel", stack());
        // Item 0 is no longer shown once a dot has been chosen.
        Assert.False(list.getChildByName<NIButton>("DotsList_Item0").isActiveDeeply());

        choose(list, 0);
        Assert.Null(editor.selectedDot);
        // Choosing item 0 clears the dot and leaves the entity as the single selection.
        Assert.Same(house, SelectionSet.GetSingle());
        Assert.DoesNotContain("GlobalDotPanel", stack());
    }

    [Fact]
    public void ChoosingADotByItsSpotLaysThePanelsOutOnce() {
        LevelEditor editor = openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        editor.FindSpot(house.getComponent<DotComponent>(DotComponent.Key).getDots().get(2)).onLBClick();
        // GlobalDotPanel goes in at -0.6 and takes 1.6, so every lower panel moves down by 1.6 and
        // only once: Layer is at -2.2 and Scale at -2.8.
        Assert.Equal("DotListComponent@0.0 GlobalDotPanel@-0.6 LayerComponent@-2.2 ScaleComponent@-2.8 DescriptorIndicatorPanel@-3.8", stack());
    }

    [Fact]
    public void AClickOnAPanelsEmptyAreaKeepsTheSelection() {
        openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        // Clicks a point 1.3 right of and 0.6 below the scale panel's origin, which must hit the
        // panel and not fall through to deselect.
        ClickAt(find<ScaleComponent>("ScaleComponent").transform.position + new Vector3(1.3f, -0.6f, 0f));
        Assert.Same(house, SelectionSet.GetSingle());
    }

    [Fact]
    public void TheOpenObjectsListTakesTheClicksOverThePanels() {
        openEditor();
        click(entity(0, "house"));
        find<NIButton>("ModeButton").onLBClick();
        DropDownList list = find<DropDownList>("ObjectsList");
        list.onLBClick();
        // Clicks through real pointer routing, where the open list's item must win over the panels
        // under it.
        ClickAt(find<NIButton>("ObjectsList_Item9").transform.position);
        Assert.Equal(9, list.getSelectedItemIndex());
    }

    [Fact]
    public void LayerSpinMovesTheEntityToAnotherLayer() {
        LevelEditor editor = openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        find<NIButton>("LayerSpinControl_Up").onLBClick();
        Assert.Equal(1, house.getComponent<LayerData>(LayerData.Key).myLayerIndex);
        Assert.Contains(house, Level.getEntities(1));
        Assert.DoesNotContain(house, Level.getEntities(0));
        // Moving the entity also makes its new layer the active one.
        Assert.Equal(1, LayerManager.GetActiveLayer());
        // A layer key moves it on: the spin follows.
        Key(KeyCode.LeftAlt, KeyCode.Equals);
        Assert.Equal(2f, find<NISpinControl>("LayerSpinControl").getValue());
        // Up on the last layer changes nothing: the house stays behind the worker.
        Key(KeyCode.Alpha9);
        SelectionSet.RemoveAll(editor, false);
        SelectionSet.Add(entity(1, "worker"), editor, true);
        Key(KeyCode.Alpha9);
        SelectionSet.RemoveAll(editor, false);
        SelectionSet.Add(house, editor, true);
        // Z is read before and after pressing Up on the last layer and must not change.
        float z = Link(house).Z;
        find<NIButton>("LayerSpinControl_Up").onLBClick();
        Assert.Equal(z, Link(house).Z);
        // With nothing selected the spin moves nothing.
        SelectionSet.RemoveAll(editor, true);
        find<NISpinControl>("LayerSpinControl").setValue(0f, true);
        // With no selection, setting the spin must not leave a null entry in layer 0's list.
        Assert.DoesNotContain(null, Level.getEntities(0));
    }

    [Fact]
    public void ScaleSpinsChangeTheLabelScaleAndARefreshDoesNotWriteBack() {
        openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        LabelData label = house.getComponent<LabelData>(LabelData.Key);
        find<NIButton>("ScaleXSpin_Up").onLBClick();
        find<NIButton>("ScaleYSpin_Up").onLBClick();
        find<NIButton>("ScaleYSpin_Up").onLBClick();
        // One Up on X and two on Y from the starting values give scales 2 and 3, so each step adds
        // 1.
        Assert.Equal((2f, 3f), (label.getScaleX(), label.getScaleY()));

        int written = 0;
        label.onSizeChanged = () => written++;
        bool updated = false;
        label.UpdateDelegate = () => updated = true;
        // Refresh reads the label into the spins: UpdateDelegate runs, onSizeChanged does not, and
        // the Y spin shows 3.
        Assert.True(find<ScaleComponent>("ScaleComponent").Refresh(house));
        Assert.Equal(0, written);
        Assert.True(updated);
        Assert.Equal("3", find<TextObjectTMP>("ScaleYSpin_Value").getText());

        // With nothing selected the spins scale no label.
        SelectionSet.RemoveAll(SceneUtil.getLevelEditor(), true);
        find<NISpinControl>("ScaleXSpin").setValue(5f, true);
        find<NISpinControl>("ScaleYSpin").setValue(5f, true);
        // With nothing selected, setting both spins to 5 leaves the label at 2 and 3.
        Assert.Equal((2f, 3f), (label.getScaleX(), label.getScaleY()));
    }

    [Fact]
    public void GlobalDotPanelLocksMakesLocalOrGlobalResetsAndTellsAMovedDot() {
        LevelEditor editor = openEditor();
        EditablePart house = entity(0, "house");
        click(house);
        choose(find<DropDownList>("DotsList"), 3);
        Dot roof = editor.selectedDot;
        TextObjectTMP label = find<TextObjectTMP>("GlobalDotLabel");
        Assert.Equal("Global dot", label.getText());

        roof.myPosition = new Vector3(0.5f, 0.5f, 0f);
        GameContext.EventBus.fireEvent(new DotMovedEvent(roof));
        // A DotMovedEvent for the shown dot adds the moved mark to the label, and Reset clears it.
        Assert.Equal("Global dot (moved)", label.getText());
        find<NIButton>("ResetGlobalButton").onLBClick();
        // From (0.5, 0.5, 0), ResetGlobal is expected to give (0, 0.5, 0), and ResetZero then
        // gives the zero vector.
        Assert.Equal(new Vector3(0f, 0.5f, 0f), roof.myPosition);
        Assert.Equal("Global dot", label.getText());
        find<NIButton>("ResetZeroButton").onLBClick();
        Assert.Equal(Vector3.zero, roof.myPosition);

        find<NICheckbox>("LockDotMovingCheckbox").onLBClick();
        Assert.True(LevelEditor.IsDotLocked(roof));
        find<NICheckbox>("GlobalDotCheckbox").onLBClick();
        Assert.False(DotComponent.isGlobalDot(roof));
        // Unchecking global turns the dot into a local dot, and checking it again looks it up by
        // id as a global dot at zero.
        Assert.True(roof.myIsLocalDot);
        find<NICheckbox>("GlobalDotCheckbox").onLBClick();
        Assert.True(DotComponent.isGlobalDot(roof));
        Assert.Equal(Vector3.zero, DotComponent.getDot(roof.myId).myPosition);

        // Another dot made global, then local, leaves Reset working on the next global dot.
        choose(find<DropDownList>("DotsList"), 1);
        // Two clicks make dot item 1 global and then local again before the roof dot is chosen
        // once more.
        find<NICheckbox>("GlobalDotCheckbox").onLBClick();
        find<NICheckbox>("GlobalDotCheckbox").onLBClick();
        choose(find<DropDownList>("DotsList"), 3);
        roof.myPosition = Vector3.one;
        find<NIButton>("ResetGlobalButton").onLBClick();
        Assert.Equal(Vector3.zero, roof.myPosition);
    }

    [Fact]
    public void DescriptorIndicatorsShowNameSequenceAndDirectionAndAGreenOneOpensItsFile() {
        openEditor();
        click(entity(0, "house"));
        Assert.Equal(new[] { Color.green, Color.green, Color.green },
            new[] { indicator("DescriptorIndicatorName"), indicator("DescriptorIndicatorSequence"), indicator("DescriptorIndicatorObjName") });
        // Console.Out is swapped for a writer and restored in finally, so the printed path can be
        // checked and later output goes back to the console even if the click throws.
        TextWriter old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try {
            find<MeshAnimatorObject>("DescriptorIndicatorSequence").myMeshAnimator.onLBClick();
        } finally {
            Console.SetOut(old);
        }
        // Clicking a green indicator prints the descriptor file path under the data folder.
        Assert.Contains(Application.dataPath + "/Resources/Common/Data/Descriptors/house.txt", output.ToString());

        find<NIButton>("LayerSpinControl_Up").onLBClick();
        // The house is moved to layer 1 and the freeze checkbox clicked before the layer 1
        // entities are selected.
        find<NICheckbox>("FreezeLayerCheckbox").onLBClick();
        click(entity(1, "worker"));
        Assert.Equal(new[] { Color.green, Color.green, Color.red },
            new[] { indicator("DescriptorIndicatorName"), indicator("DescriptorIndicatorSequence"), indicator("DescriptorIndicatorObjName") });
        // The red object-name indicator has no hover collider, so it cannot be clicked.
        Assert.Null(find<MeshAnimatorObject>("DescriptorIndicatorObjName").myMeshAnimator.getHoverCollider());
        click(entity(1, "tree"));
        // Only two indicators are checked for the tree: name green and sequence red.
        Assert.Equal(new[] { Color.green, Color.red }, new[] { indicator("DescriptorIndicatorName"), indicator("DescriptorIndicatorSequence") });
    }

    [Fact]
    public void LevelKeepsLabelScaleAndHiddenAndGlobalDots() {
        openEditor();
        EditablePart house = entity(0, "house");
        house.getComponent<LabelData>(LabelData.Key).setScaleX(2f);
        var saved = new JsonSerializer();
        Level.serialize(saved);
        JsonSerializer item = saved.getArray("entities").getItem(0);
        // The label's X scale is stored as lx on the first entity.
        Assert.Equal(2f, item.getFloat("lx", 0f));
        JsonSerializer.Array dots = item.getArray("dots");
        // Dot 0 is not hidden, dot 1 is hidden and not global, and dot 2 is global.
        Assert.Equal((false, true, false), (dots.getItem(0).getBool("hidden", false), dots.getItem(1).getBool("hidden", false), dots.getItem(1).getBool("global", false)));
        Assert.True(dots.getItem(2).getBool("global", false));
        // The tree has no label component at all.
        Assert.Null(entity(1, "tree").getComponent<LabelData>(LabelData.Key));
    }

    [Fact]
    public void SpinStaysWithinZeroAndItsMaximum() {
        openEditor();
        click(entity(0, "house"));
        NISpinControl spin = find<NISpinControl>("LayerSpinControl");
        spin.setValue(9f, false);
        // A value above the range is clamped to the last layer index, and -1 is clamped to 0.
        Assert.Equal(GameRules.getLayerCount() - 1, spin.getValue());
        // Setting the value with false leaves the house on layer 0.
        Assert.Equal(0, entity(0, "house").getComponent<LayerData>(LayerData.Key).myLayerIndex);
        spin.setValue(-1f, false);
        Assert.Equal(0f, spin.getValue());
    }
}
}
