/*
 * Drives the level editor through simulated input. The constructor first clears the editor's
 * statics, boots, plays level 1, presses F2 to open the editor over it and unfreezes every layer.
 * Tests then press keys, click and drag at world points, and check selection, entity positions and
 * layers, saved files, windows and undo history. Find and AllEntities look entities up by their
 * NameComponent across every layer in layer order. Dispose deletes the level 990 file that the
 * save tests write, and resets the player loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using A;
using Components;
using Events;
using LevelLayers;
using ni.animation;
using ni.game.based;
using ni.game.spots;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
[Collection("Game")]
public class LevelEditorTests : IDisposable {
    /// <summary>
    /// Relative to the working directory, which the collection fixture sets to the repository root;
    /// the save tests write here after setting the level number to 990.
    /// </summary>
    private const string SavedLevel = "Assets/Resources/Common/Data/Levels/level990.txt";
    private LevelEditor myEditor;

    public LevelEditorTests() {
        // The statics must be cleared before the boot, so that the editor in this test's context
        // registers its shortcuts again and starts with empty undo and redo stacks.
        ResetLevelEditor();
        Boot(2);
        GameContext.getBoot().playLevel("1");
        // Level 1 is given three frames to load before F2 opens the editor over it.
        Frames(3);
        Key(KeyCode.F2);
        myEditor = SceneUtil.getLevelEditor();
        // Layers are unfrozen because a frozen layer's entities cannot be picked with the mouse.
        for (int i = 0; i < GameRules.getLayerCount(); i++) LayerManager.SetLayerFrozen(i, false);
    }

    public void Dispose() {
        File.Delete(SavedLevel);
        PlayerLoop.Reset();
    }

    /// <summary>
    /// Held keys stay down for both frames. The button goes down at from, then up at from + by in
    /// the next frame. With a zero offset this is a plain click.
    /// </summary>
    private static void Drag(Vector3 from, Vector3 by, params KeyCode[] held) {
        foreach (KeyCode k in held) Input.SetKeyState(k, true);
        AimAt(from);
        Input.SetMouseButton(0, true);
        Frames(1);
        AimAt(from + by);
        Input.SetMouseButton(0, false);
        Frames(1);
        foreach (KeyCode k in held) Input.SetKeyState(k, false);
    }

    /// <summary>
    /// Clicks on the screen point under the entity's view.
    /// </summary>
    private static void Click(EditablePart e, params KeyCode[] held) {
        Drag(View(e).transform.position, Vector3.zero, held);
    }

    /// <summary>
    /// Returns the nth entity with exactly this name, counting across layers in index order;
    /// ElementAt throws if there are fewer.
    /// </summary>
    private static EditablePart Find(string name, int nth = 0) {
        return AllEntities().Where(e => e.getComponent<NameComponent>(NameComponent.Key).getName().String == name).ElementAt(nth);
    }

    private static List<EditablePart> AllEntities() {
        // Joins the layer lists in layer index order, so positions in this list follow layer
        // order.
        return Enumerable.Range(0, GameRules.getLayerCount()).SelectMany(i => Level.getEntities(i)).ToList();
    }

    private static int LayerOf(EntityBase e) {
        return e.getComponent<LayerData>(LayerData.Key).myLayerIndex;
    }

    [Fact]
    public void ShortcutOpensEditorOverLevelAndSaveShortcutExitsAndReplays() {
        Assert.NotNull(myEditor);
        // F2 has put the game in edit mode with the editor window up, and no tutorial box is shown
        // in the editor.
        Assert.True(GameContext.isEditMode() && LevelEditor.editorWindow.isActive());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<dracula.ui.FaceTutorialBox>());
        LevelObject played = LevelObject.getLevelObject();
        Level.setLevelNum(990);
        // F5 saves the level under number 990, closes the editor and plays that level again as a
        // new level object.
        Key(KeyCode.F5);
        Frames(2);
        Assert.True(File.Exists(SavedLevel));
        Assert.Null(SceneUtil.getLevelEditor());
        Assert.False(GameContext.isEditMode() || LevelEditor.editorWindow.isActive());
        Assert.NotSame(played, LevelObject.getLevelObject());
        Assert.Equal(990, LevelObject.getLevelObject().getLevelNum());

        // The editor's keys do nothing while the level plays.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try {
            foreach (KeyCode k in new[] { KeyCode.F5, KeyCode.Equals, KeyCode.Minus, KeyCode.Backspace, KeyCode.PageDown }) Key(k);
        } finally {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Fact]
    public void ClickShiftClickRubberBandAndSelectAll() {
        EditablePart house = Find("house1"), worker = Find("worker");
        // A plain click replaces the selection; shift-click adds the second tree, giving two.
        Click(worker);
        Assert.Same(worker, SelectionSet.GetSingle());
        Click(Find("tree", 1), KeyCode.LeftShift);
        Assert.Equal(2, SelectionSet.GetCount());
        // The band runs from (1.5, 2.5) to (4, -1.5). It replaces the earlier selection with
        // exactly the two trees, in layer order.
        Drag(new Vector3(1.5f, 2.5f, 0), new Vector3(2.5f, -4f, 0));
        Assert.Equal(new[] { Find("tree"), Find("tree", 1) }, SelectionSet.ToList());
        Key(KeyCode.LeftControl, KeyCode.A);
        Assert.Equal(AllEntities().Count, SelectionSet.GetCount());
        // A band dragged over empty ground with no size clears the selection.
        Drag(new Vector3(-6, -4, 0), Vector3.zero);
        Assert.Equal(0, SelectionSet.GetCount());
    }

    [Fact]
    public void ArrowsMoveFastWithShiftAndDragMovesSelection() {
        EditablePart tree = Find("tree");
        Click(tree);
        // The tree starts at x 2: a plain arrow moves it 0.01, and with shift the step is 0.1,
        // giving the asserted 2.01 and 1.6.
        Key(KeyCode.RightArrow);
        Key(KeyCode.LeftShift, KeyCode.UpArrow);
        Assert.Equal(2.01f, Link(tree).X, 3);
        Assert.Equal(1.6f, Link(tree).Y, 3);
        // Dragging moves the selection by the mouse offset: (2.01, 1.6) + (1, -1) = (3.01, 0.6).
        Drag(View(tree).transform.position, new Vector3(1, -1, 0));
        Assert.Equal(3.01f, Link(tree).X, 3);
        Assert.Equal(0.6f, Link(tree).Y, 3);
    }

    [Fact]
    public void CtrlArrowAltDragAndCopyPasteClone() {
        EditablePart tree = Find("tree");
        int count = AllEntities().Count;
        Click(tree);
        // Ctrl+arrow clones the tree and selects the clone, moved from 2 to 1.9 on x.
        Key(KeyCode.LeftControl, KeyCode.LeftArrow);
        EditablePart clone = SelectionSet.GetSingle();
        Assert.NotSame(tree, clone);
        Assert.Equal(1.9f, Link(clone).X, 3);
        // Alt-drag leaves the clone where it was and drags a new copy. The new copy is 2 below, at
        // y -0.5, which brings the count to two more than at the start.
        Drag(View(clone).transform.position, new Vector3(0, -2, 0), KeyCode.LeftAlt);
        Assert.Equal(count + 2, AllEntities().Count);
        Assert.Equal(1.9f, Link(clone).X, 3);
        Assert.Equal(-0.5f, Link(SelectionSet.GetSingle()).Y, 3);
        // Copying adds no entity and, as the next check shows, clears the selection and its
        // panels.
        Key(KeyCode.LeftControl, KeyCode.C);
        Assert.Equal(count + 2, AllEntities().Count);
        // The copy leaves nothing selected, and no panel of it.
        Assert.Empty(LevelEditor.editorWindow.GetComponentsInChildren<FoldableComponent>());
        // Each paste adds one entity, so two pastes bring the count to four more than at the
        // start.
        Key(KeyCode.LeftControl, KeyCode.V);
        Key(KeyCode.LeftControl, KeyCode.V);
        Assert.Equal(count + 4, AllEntities().Count);
        Click(Find("house1"));
        Key(KeyCode.LeftControl, KeyCode.RightArrow);
        // A ctrl-arrow clone of house1 carries three dots.
        Assert.Equal(3, SelectionSet.GetSingle().getComponent<DotComponent>(DotComponent.Key).getDots().size());
    }

    [Fact]
    public void DeleteRemovesAndHomeEndFlip() {
        EditablePart tree = Find("tree", 1);
        Click(tree);
        // Home then End leave the second tree at (-3.5, 1).
        Key(KeyCode.Home);
        Key(KeyCode.End);
        Assert.Equal(new Vector2(-3.5f, 1f), new Vector2(Link(tree).X, Link(tree).Y));
        int count = AllEntities().Count;
        Key(KeyCode.Delete);
        Assert.Equal(count - 1, AllEntities().Count);
        // Delete removes the selected entity from its layer and kills it.
        Assert.False(tree.isAlive());
    }

    [Fact]
    public void CtrlFFillsScreenAndZoomKeysScaleLevel() {
        LevelEditor.editorWindow.setCategory(SelectedObjectCategory.Decorations);
        DropDownList list = LevelEditor.editorWindow.getChildByName<DropDownList>("ObjectsList");
        // The list index is one more than the house's place among the animator names.
        list.setSelectedItemIndex(AnimatorRegistry.getNames().IndexOf(Str.create("house")) + 1);
        int count = AllEntities().Count;
        // Ctrl+F fills the screen with the chosen object, adding more than a hundred entities.
        Key(KeyCode.LeftControl, KeyCode.F);
        Assert.True(AllEntities().Count > count + 100);
        Key(KeyCode.Equals);
        // Each zoom key changes the scale by 0.05. Equals gives 1.05, two Minus presses give 0.95,
        // and Backspace goes back to 1.
        Assert.Equal(1.05f, Level.transform.localScale.x, 3);
        Key(KeyCode.Minus);
        Key(KeyCode.Minus);
        Assert.Equal(0.95f, Level.transform.localScale.x, 3);
        Key(KeyCode.Backspace);
        Assert.Equal(1f, Level.transform.localScale.x, 3);
    }

    [Fact]
    public void LayerKeysStayInBoundsAndSwapAndOrder() {
        EditablePart worker = Find("worker");
        Click(worker);
        // Alpha9 puts the worker on layer 9. Alt+Equals there and Alt+Minus on layer 0 leave the
        // layer unchanged, so both ends hold.
        Key(KeyCode.Alpha9);
        Assert.Equal(9, LayerOf(worker));
        Key(KeyCode.LeftAlt, KeyCode.Equals);
        Assert.Equal(9, LayerOf(worker));
        Key(KeyCode.Alpha0);
        Key(KeyCode.LeftAlt, KeyCode.Minus);
        Assert.Equal(0, LayerOf(worker));
        Key(KeyCode.LeftAlt, KeyCode.Equals);
        Assert.Equal(1, LayerOf(worker));
        LevelEditor.editorWindow.setCategory(SelectedObjectCategory.Decorations);
        Key(KeyCode.Alpha1);
        // PageDown moves the worker from layer 1 to 0; house1 stays on 1, and the active layer
        // becomes 0. A second PageDown at 0 does nothing.
        Key(KeyCode.PageDown);
        Assert.Equal(0, LayerOf(worker));
        Assert.Equal(1, LayerOf(Find("house1")));
        Assert.Equal(0, LayerManager.GetActiveLayer());
        Key(KeyCode.PageDown);
        Assert.Equal(0, LayerOf(worker));
        // This list is the layer itself, so the checks below see the editor's reordering in place.
        List<EditablePart> layer = Level.getEntities(0);
        Key(KeyCode.LeftControl, KeyCode.LeftBracket);
        // Ctrl+[ puts the worker first, Shift+PageUp moves it one place on to index 1, and Ctrl+]
        // puts it last.
        Assert.Same(worker, layer[0]);
        Key(KeyCode.LeftShift, KeyCode.PageUp);
        Assert.Same(worker, layer[1]);
        Key(KeyCode.LeftControl, KeyCode.RightBracket);
        Assert.Same(worker, layer.Last());
        // Being last in the layer gives the worker a smaller depth than the first entity.
        Assert.True(Link(worker).Z < Link(layer[0]).Z);
        Key(KeyCode.LeftControl, KeyCode.O);
        // Ctrl+O sorts the layer by y, highest first.
        Assert.Equal(layer.OrderByDescending(e => Link(e).Y), layer);
    }

    [Fact]
    public void FrozenLayerCannotBeSelectedAndHiddenLayerIsInactive() {
        EditablePart tree = Find("tree");
        LayerManager.SetLayerFrozen(1, true);
        // A click on a frozen layer selects nothing, and CanSelect agrees.
        Click(tree);
        Assert.Equal(0, SelectionSet.GetCount());
        Assert.False(SelectionSet.CanSelect(tree));
        // A direct Add call still puts the tree in the selection, even though CanSelect refused
        // it.
        SelectionSet.Add(tree, myEditor, true, false);
        Assert.True(SelectionSet.Contains(tree));
        LayerManager.SetLayerFrozen(1, false);
        // Hiding the layer deactivates the tree's view and makes it unselectable; showing the
        // layer makes the view active again.
        LayerManager.SetLayerVisible(1, false);
        Assert.False(View(tree).isActive());
        Assert.False(SelectionSet.CanSelect(tree));
        LayerManager.SetLayerVisible(1, true);
        Assert.True(View(tree).isActive());
    }

    [Fact]
    public void SelectionNotifiesOnlyWhenAsked() {
        int events = 0;
        GameContext.EventBus.registerListener<SelectionChangedEvent>(e => events++);
        EditablePart point = Find("point"), spotBase = Find("base");
        // The last flag decides whether a SelectionChangedEvent goes out. This Add sends none, the
        // AddRange sends one, and the point already selected is not counted twice.
        SelectionSet.Add(point, myEditor, false, false);
        SelectionSet.AddRange(new List<EditablePart> { point, spotBase }, myEditor, false, true);
        Assert.Equal(1, events);
        Assert.Equal(2, SelectionSet.GetCount());
        // Both entities are on layer 0, so removing that layer clears the selection and the
        // point's selector spot.
        SelectionSet.RemoveLayer(0, myEditor, false);
        Assert.Equal(0, SelectionSet.GetCount());
        Assert.Null(point.getComponent<ButtonComponent>(ButtonComponent.Key).myShapeModel.getChildByName<Spot>("selector"));
        SelectionSet.Add(point, myEditor, false, true);
        Assert.Equal(2, events);
        // Without a painter, an animated entity with dots is selected and let go with no dot spots.
        SelectionVisuals.SetSelectorVisible(Find("house1"), true, null);
        SelectionVisuals.SetSelectorVisible(Find("house1"), false, null);
    }

    [Fact]
    public void UndoAndRedoLoadSnapshots() {
        // The tree starts at x 2; Home puts it at -2 before it is deleted.
        Click(Find("tree"));
        Key(KeyCode.Home);
        Key(KeyCode.Delete);
        int count = AllEntities().Count;
        // Each undo loads a snapshot and is given two frames. The first brings the tree back at
        // -2, and the second goes back to before Home, at x 2.
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Assert.Equal(count + 1, AllEntities().Count);
        Assert.Equal(-2f, Link(Find("tree")).X, 3);
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Assert.Equal(2f, Link(Find("tree")).X, 3);
        // Redo steps forward again: first to x -2, then to the deletion. The third redo finds
        // nothing left, so the count does not change.
        Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Frames(2);
        Assert.Equal(-2f, Link(Find("tree")).X, 3);
        Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Frames(2);
        Assert.Equal(count, AllEntities().Count);
        Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Frames(2);
        Assert.Equal(count, AllEntities().Count);
        // Loading snapshots keeps the same editor and its window open.
        Assert.Same(myEditor, SceneUtil.getLevelEditor());
        Assert.True(LevelEditor.editorWindow.isActive());
        // The editor's reloads start no birds (nor brains).
        Assert.Null(Find<Transform>("BirdsHolder"));
    }

    [Fact]
    public void CtrlSWritesLevelThatLoadsBackTheSame() {
        Level.setLevelNum(990);
        Click(Find("tree"));
        Key(KeyCode.End);
        Key(KeyCode.LeftControl, KeyCode.S);
        // Each entity's name, layer and position are recorded right after Ctrl+S, so the level
        // loaded back from file can be compared with them.
        var before = AllEntities().Select(e => (e.getComponent<NameComponent>(NameComponent.Key).getName().String, LayerOf(e), Link(e).X, Link(e).Y)).ToList();
        GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level990"), 0, true, false);
        Frames(2);
        Assert.Equal(990, Level.getLevelNum());
        Assert.Equal(before, AllEntities().Select(e => (e.getComponent<NameComponent>(NameComponent.Key).getName().String, LayerOf(e), Link(e).X, Link(e).Y)).ToList());
        // The tutorial step and birds data also survive the save and load.
        Assert.Equal("house1", Level.getTutorialStep().getString("owner", ""));
        Assert.Equal("bird", Level.getBirdsData().getString("animator", ""));
    }

    [Fact]
    public void SaveFailureShowsItsWindow() {
        Level.setLevelNum(990);
        // A directory at the file's path makes the save fail.
        Directory.CreateDirectory(SavedLevel);
        try {
            Key(KeyCode.LeftControl, KeyCode.S);
        } finally {
            Directory.Delete(SavedLevel);
        }
        InfoWindow window = UnityEngine.Object.FindObjectsOfType<InfoWindow>().Single();
        Assert.Equal("Ошибка при сохранении уровня!", window.getChildByName<ni.game.based.text.TextObjectTMP>("HeadText").getText());
        // With canSave off, Ctrl+S shows a different message and writes nothing.
        myEditor.canSave = false;
        Key(KeyCode.LeftControl, KeyCode.S);
        // The open info window shows the new message; no second one opens.
        Assert.Equal("Уровень не может быть сохранен!", UnityEngine.Object.FindObjectsOfType<InfoWindow>().Single().getChildByName<ni.game.based.text.TextObjectTMP>("HeadText").getText());
        Assert.False(File.Exists(SavedLevel));
    }

    [Fact]
    public void SavingCompositeWritesAndRegistersAnimation() {
        string path = "Assets/Resources/Common/Animation/custom/createdInEditor/testgroveMA.txt";
        Click(Find("house1"));
        Click(Find("worker"), KeyCode.LeftShift);
        // Ctrl+P asks for a name for a composite made of the two selected entities; pressing the
        // action button writes it as an animation file.
        Key(KeyCode.LeftControl, KeyCode.P);
        EditBoxConfirmationWindow window = UnityEngine.Object.FindObjectsOfType<EditBoxConfirmationWindow>().Single();
        window.getChildByName<TextField>("TextField").setTextAsIs("testgrove");
        window.getChildByName<NIButton>("ActionButton").onLBClick();
        try {
            Assert.True(File.Exists(path));
            JsonSerializer.Array parts = JsonSerializer.parse(File.ReadAllText(path)).getArray("objects").getItem(0).getArray("parts");
            // The first object in the file has two parts, the first taken from the house, and the
            // new name is registered.
            Assert.Equal((2, "house"), (parts.size(), parts.getItem(0).getString("file", "")));
            Assert.Contains(Str.create("testgrove"), AnimatorRegistry.getNames());
        } finally {
            File.Delete(path);
        }
    }

    [Fact]
    public void InsertSelectDragLockAndDeleteDot() {
        EditablePart tree = Find("tree");
        Click(tree);
        // Insert adds a dot to the selected tree and selects it.
        Key(KeyCode.Insert);
        Dot dot = tree.getComponent<DotComponent>(DotComponent.Key).getDots().get(0);
        Spot spot = myEditor.FindSpot(dot);
        Assert.Same(dot, myEditor.selectedDot);
        myEditor.selectedDot = null;
        Click(tree);
        // Once the selected dot is cleared, a click on its spot selects the dot again.
        Drag(spot.transform.position, Vector3.zero);
        Assert.Same(dot, myEditor.selectedDot);
        // Dragging the spot moves the dot by the mouse offset, to (0.5, 0.25), while the tree
        // stays at x 2.
        Drag(spot.transform.position, new Vector3(0.5f, 0.25f, 0));
        Assert.Equal(0.5f, dot.myPosition.x, 3);
        Assert.Equal(0.25f, dot.myPosition.y, 3);
        Assert.Equal(2f, Link(tree).X, 3);
        LevelEditor.SetDotLocked(dot, true);
        // A locked dot ignores the drag.
        Drag(spot.transform.position, new Vector3(0.5f, 0.25f, 0));
        Assert.Equal(0.5f, dot.myPosition.x, 3);
        // Delete with a dot selected removes only the dot and its spot; the tree stays alive.
        Key(KeyCode.Delete);
        Assert.Equal(0, tree.getComponent<DotComponent>(DotComponent.Key).getDots().size());
        Assert.Null(myEditor.FindSpot(dot));
        Assert.True(tree.isAlive());
    }

    [Fact]
    public void NextAndPreviousLevelWrap() {
        Click(Find("house1"));
        // Previous level wraps from 1 to 3, and Next from 3 wraps back to 1. The house's panels
        // are dropped when the level changes.
        LevelEditor.PreviousLevel();
        Frames(2);
        Assert.Equal(3, Level.getLevelNum());
        // The house's panels go with its level.
        Assert.Empty(LevelEditor.editorWindow.GetComponentsInChildren<FoldableComponent>());
        LevelEditor.NextLevel();
        Frames(2);
        Assert.Equal(1, Level.getLevelNum());
        Assert.True(LevelEditor.editorWindow.isActive());
    }

    [Fact]
    public void EachLevelTheEditorMovesToStartsItsOwnHistory() {
        // Moving to level 2 starts a new history, so undoing the deletion there brings back level
        // 2 as it was, with three entities.
        LevelEditor.NextLevel();
        Frames(2);
        SelectionSet.Add(Find("house"), myEditor, true, false);
        Key(KeyCode.Delete);
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Assert.Equal((2, 3), (Level.getLevelNum(), AllEntities().Count));
        // and so does a level it is opened over again: an undo there loads none of level 2.
        myEditor.ExitEditor();
        GameContext.getBoot().playLevel("1");
        Frames(3);
        Key(KeyCode.F2);
        int count = AllEntities().Count;
        SelectionSet.Add(Find("tree"), SceneUtil.getLevelEditor(), true, false);
        Key(KeyCode.Delete);
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Assert.Equal((1, count), (Level.getLevelNum(), AllEntities().Count));
    }

    [Fact]
    public void AChosenDotIsLetGoWhenAnotherEntityIsSelected() {
        EditablePart house = Find("house1"), tree = Find("tree");
        Click(house);
        // Dragging on house1's third dot's spot selects that dot.
        Drag(myEditor.FindSpot(house.getComponent<DotComponent>(DotComponent.Key).getDots().get(2)).transform.position, Vector3.zero);
        Click(tree);
        // Selecting the tree lets the dot go, so Delete removes the tree and not the dot.
        Assert.Null(myEditor.selectedDot);
        Key(KeyCode.Delete);
        Assert.False(tree.isAlive());
    }

    [Fact]
    public void EditorOpensOverTheLevelAsItsFileHoldsIt() {
        myEditor.ExitEditor();
        GameContext.getBoot().playLevel("1");
        // After 30 frames of play the worker has moved from -1; opening the editor puts it back at
        // -1.
        Frames(30);
        Assert.NotEqual(-1f, Link(Find("worker")).X);
        Key(KeyCode.F2);
        Assert.Equal(-1f, Link(Find("worker")).X);
    }

    [Fact]
    public void KeysPlaceTheChosenObjectAtTheMouseAndSaveLoadAndDeleteTheTempLevel() {
        string temp = "Assets/Resources/Common/Data/Levels/tempLevel.txt";
        LevelEditor.editorWindow.getChildByName<DropDownList>("ObjectsList").setSelectedItemIndex(AnimatorRegistry.getNames().IndexOf(Str.create("house")) + 1);
        // N places the chosen house at the mouse point, (-5, 3).
        AimAt(new Vector3(-5f, 3f, 0f));
        Key(KeyCode.N);
        Assert.Equal(-5f, Link(SelectionSet.GetSingle()).X, 3);
        Assert.Equal(3f, Link(SelectionSet.GetSingle()).Y, 3);
        int count = AllEntities().Count;
        // F6 saves a temp level, and F7 after a deletion loads it back with the count saved. F8
        // then deletes the temp file.
        Key(KeyCode.F6);
        Key(KeyCode.Delete);
        Key(KeyCode.F7);
        Assert.Equal(count, AllEntities().Count);
        // The temp level starts its own history: an undo there goes back to it.
        SelectionSet.Add(Find("tree"), myEditor, true, false);
        Key(KeyCode.Delete);
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Assert.Equal(count, AllEntities().Count);
        Key(KeyCode.F8);
        Assert.False(File.Exists(temp));
        // With no temp level, F7 leaves the level as it was, with nothing selected and no panel up.
        SelectionSet.Add(Find("tree"), myEditor, true, true);
        Key(KeyCode.F7);
        Assert.Equal(count, AllEntities().Count);
        Assert.Empty(LevelEditor.editorWindow.GetComponentsInChildren<FoldableComponent>());
        // and undo and redo go on as before it.
        SelectionSet.Add(Find("tree"), myEditor, true, false);
        Key(KeyCode.Delete);
        Key(KeyCode.LeftControl, KeyCode.Z);
        Frames(2);
        Key(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Frames(2);
        Assert.Equal(count - 1, AllEntities().Count);
    }

    [Fact]
    public void BorderCheckboxShowsAndHidesTheBorder() {
        NICheckbox border = LevelEditor.editorWindow.getChildByName<NICheckbox>("BorderCheckbox");
        // The border shows after the first click and stays after a level change; a second click
        // hides it.
        border.onLBClick();
        Assert.NotNull(Find<ni.ui.borders.BorderTiled>("EditorBorder"));
        LevelEditor.NextLevel();
        Frames(2);
        Assert.NotNull(Find<ni.ui.borders.BorderTiled>("EditorBorder"));
        border.onLBClick();
        Assert.Null(Find<ni.ui.borders.BorderTiled>("EditorBorder"));
    }
}
}
