/*
 * Drives the animation editor through simulated input and checks its state. Each test boots the
 * game, opens the editor with F3 and clicks named colliders or world points, types into text
 * fields and presses keys. It then asserts on the editor's parts, sequences, key frames, labels
 * and saved files. AddBird needs the ValueInput text set before Insert, and clicking a part's
 * position selects it for the arrow keys, Delete and the buttons. Tests that save use a random
 * name and delete the file in finally, so a failed assert leaves no file behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using A;
using Components;
using ComponentStack;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
/// <summary>
/// Tests in one xUnit collection never run in parallel, and these all share the static GameContext,
/// PlayerLoop and Input state.
/// </summary>
[Collection("Game")]
public class AnimationEditorTests : IDisposable {
    private static readonly Str Bird = Str.create("bird");

    /// <summary>
    /// xUnit builds a new instance for every test, so Boot runs before each test and Dispose runs
    /// after it.
    /// </summary>
    public AnimationEditorTests() {
        Boot(2);
    }

    public void Dispose() {
        PlayerLoop.Reset();
    }

    private static void Click(string name) {
        // Clicks the centre of the named collider's bounds; a missing collider throws with its
        // name rather than a null reference error.
        ClickAt((Find<Collider>(name) ?? throw new InvalidOperationException("no " + name)).bounds.center);
    }

    private static EditableObject Open() {
        // The first EditableObject found is taken; if F3 opened none, the [0] index throws.
        Key(KeyCode.F3);
        return UnityEngine.Object.FindObjectsOfType<EditableObject>()[0];
    }

    private static void Type(EditableObject w, string field, string text) {
        // Sets the text directly on the named TextField child, with no key presses.
        w.getChildByName<TextField>(field).setText(text);
    }

    /// <summary>Adds the animation "bird" as a part at (x, y), as the Insert key does.</summary>
    private static BaseObject AddBird(EditableObject w, float x, float y) {
        Type(w, "ValueInput", "bird");
        // The click puts the mouse at (x, y), so Insert places the animation just typed into
        // ValueInput there.
        ClickAt(new Vector3(x, y));
        Key(KeyCode.Insert);
        List<SequencePart> parts = w.getEditor().GetAnimator().getParts();
        // The new part is read as the last entry of getParts, so this relies on parts being
        // appended in insertion order.
        return parts[parts.Count - 1].mySequencePart;
    }

    private static int KeysAt(Sequence s, int frame, Str part) {
        var found = new BehaviourTree.FixedSizeList<KeyFrame>(8);
        // Counts the key frames that loadKeyFrames puts into a fresh list of size 8 for one part
        // at one frame.
        s.loadKeyFrames(frame, part, found);
        return found.size();
    }

    private static string[] Names(MeshAnimator a) {
        return Enumerable.Range(0, a.getSequences().size()).Select(i => a.getSequences().get(i).String).ToArray();
    }

    private static float StoredX(KeyFrame k) {
        var json = new JsonSerializer();
        k.serialize(json);
        // A missing x gives NaN, which no expected number equals, so the assert fails instead of
        // passing on a default.
        return json.getArray("params").getItem(0).getFloat("x", float.NaN);
    }

    [Fact]
    public void F3OpensTheEditorOnANewNameWithAnEmptyRootAndMain() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        // While the editor is open, the map window is gone, only the root name Main is listed and
        // the editor starts at frame 0.
        Assert.True(GameContext.isEditMode());
        Assert.Null(Find<Transform>("DraculaMapWindow"));
        Assert.Equal(new[] { Str.create("Main") }, e.GetPartNames());
        Assert.Empty(e.GetAnimator().getParts());
        Assert.Equal(0, e.GetFrameIndex());
    }

    [Fact]
    public void PartsAreAddedAtTheMouseWithUniqueNamesMovedByArrowsAndDeleted() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        BaseObject first = AddBird(w, 1, 1);
        AddBird(w, -2, -1);
        AddBird(w, 2, -2);
        // Repeated names get the suffixes 0, 1 and so on in order; the first part added sits
        // behind Main at z -0.0001.
        Assert.Equal(new[] { "Main", "bird", "bird0", "bird1" }, e.GetPartNames().ConvertAll(n => n.String));
        Assert.Equal(new Vector3(1, 1, -0.0001f), first.transform.localPosition, new Vector3Near());

        // Clicking at a part's position makes that part the active one.
        ClickAt(new Vector3(1, 1));
        Assert.Same(e.FindPart(Bird), e.GetActivePart());
        Key(KeyCode.RightArrow);
        Key(KeyCode.LeftShift, KeyCode.UpArrow);
        // RightArrow moves the part by 0.01 and Shift with UpArrow by 0.1: x goes from 1 to 1.01,
        // y from 1 to 1.1, and z stays the same.
        Assert.Equal(new Vector3(1.01f, 1.1f, -0.0001f), first.transform.localPosition, new Vector3Near());

        // The other parts keep their names (bird0 and bird1 stay), and the active part falls back
        // to the root.
        Key(KeyCode.Delete);
        Assert.Null(e.FindPart(Bird));
        Assert.Equal(new[] { "Main", "bird0", "bird1" }, e.GetPartNames().ConvertAll(n => n.String));
        Assert.Equal(2, e.GetAnimator().getParts().Count);
        Assert.Same(e.RootPart, e.GetActivePart());
    }

    [Fact]
    public void KeyAllKeysEveryPartAndInsertKeysTheSelectedPartInEverySequence() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        AddBird(w, 1, 1);
        AddBird(w, -2, -1);
        // KeyAll keys every part at frame 0 of the current sequence, idle0.
        Click("KeyAllButton");
        Sequence idle = e.GetAnimator().getCurrentSequence();
        Assert.Equal(1, KeysAt(idle, 0, Bird));
        Assert.Equal(1, KeysAt(idle, 0, Str.create("bird0")));
        Type(w, "ValueInput", "walk");
        Click("AddSequenceButton");

        Click("NextButton");
        ClickAt(new Vector3(1, 1));
        // InsertKeys acts at frame 1 on the bird selected at (1, 1), in idle0 and walk alike, but
        // not on bird0.
        Click("InsertKeysButton");
        Assert.Equal(1, KeysAt(idle, 1, Bird));
        Sequence walk = e.GetAnimator().getSequence(Str.create("walk"));
        Assert.Equal(1, KeysAt(walk, 1, Bird));
        Assert.Equal(0, KeysAt(walk, 1, Str.create("bird0")));
        // A key that removes keyed parts shows the new counts at once.
        Key(KeyCode.Delete);
        // The label lists each sequence as its name, a count and a trailing " | ".
        Assert.Equal("idle0 2 | walk 1 | ", Find<TextObjectTMP>("SequencesLabel").getText());
    }

    [Fact]
    public void SettingAFrameBringsBackItsStoredPose() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        BaseObject bird = AddBird(w, 1, 1);
        Click("KeyAllButton");
        Click("NextButton");
        ClickAt(new Vector3(1, 1));
        // Shift with RightArrow moves the bird by 0.1, so frame 1 holds x 1.1 while frame 0 keeps
        // x 1.
        Key(KeyCode.LeftShift, KeyCode.RightArrow);

        // Leaving a frame stores its pose, so stepping back and forth loads 1 and then 1.1.
        Click("PrevButton");
        Assert.Equal(0, e.GetFrameIndex());
        Assert.Equal(1f, bird.transform.localPosition.x, 3);
        Click("NextButton");
        Assert.Equal(1, e.GetFrameIndex());
        Assert.Equal(1.1f, bird.transform.localPosition.x, 3);
    }

    [Fact]
    public void SequencesAreAddedWithAndWithoutCameras() {
        EditableObject w = Open();
        MeshAnimator a = w.getEditor().GetAnimator();
        AddBird(w, 1, 1);
        Type(w, "ValueInput", "walk");
        Click("AddSequenceButton");
        Type(w, "ValueInput", "turn");
        Click("AddCameraSequenceButton");

        Sequence walk = a.getSequence(Str.create("walk"));
        // A plain sequence has no cameras and a single frame, with the bird already keyed at frame
        // 0.
        Assert.Null(walk.myCameras);
        Assert.Single(walk.myFrames);
        Assert.Equal(1, KeysAt(walk, 0, Bird));
        Sequence turn = a.getSequence(Str.create("turn"));
        // A camera sequence holds 8 camera sequences of one frame each.
        Assert.Equal(8, turn.myCameras.size());
        for (int c = 0; c < 8; c++) Assert.Single(turn.myCameras.get(c).myFrames);
        // The panel lists idle0, walk and turn; turn, the third entry, is a CameraHostObject.
        Assert.Equal(3, w.GetSequencesPanel().GetObjects().Count);
        Assert.IsType<CameraHostObject>(w.GetSequencesPanel().GetObjects()[2]);
    }

    [Fact]
    public void ATechnicalPartDims() {
        EditableObject w = Open();
        BaseObject bird = AddBird(w, 1, 1);
        ClickAt(new Vector3(1, 1));
        Click("TypeButton");
        Assert.Equal(PartTypeEnum.hotzone, bird.PartType);
        // TypeButton switches the selected part to hotzone and draws it at alpha 0.5, the w of its
        // HSBA colour.
        Assert.Equal(0.5f, bird.rendererHolder.getHSBA().w);
    }

    [Fact]
    public void CtrlSWritesTheCompositeWhichLoadsBackWithPartsSequencesAndKeyFrames() {
        // A random 8-character name keeps the file apart from others, and finally deletes it even
        // when an assert fails.
        string name = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
        string path = MeshAnimatorEditor.GetAnimationPath(name);
        try {
            EditableObject w = Open();
            AddBird(w, 1, 1);
            AddBird(w, -2, -1);
            // Only bird0, at (-2, -1), is selected, so it alone becomes a hotzone.
            ClickAt(new Vector3(-2, -1));
            Click("TypeButton");
            Click("KeyAllButton");
            Type(w, "ValueInput", "turn");
            Click("AddCameraSequenceButton");
            // The label is read before saving and compared after loading, so it must survive the
            // round trip.
            string saved = Find<TextObjectTMP>("SequencesLabel").getText();
            Type(w, "NameInput", name);
            Key(KeyCode.LeftControl, KeyCode.S);
            Assert.True(File.Exists(path));

            Click("LoadButton");
            Assert.Equal(saved, Find<TextObjectTMP>("SequencesLabel").getText());
            MeshAnimatorEditor e = w.getEditor();
            MeshAnimator a = e.GetAnimator();
            Assert.Equal(name, a.name);
            Assert.Equal(new[] { "Main", "bird", "bird0" }, e.GetPartNames().ConvertAll(n => n.String));
            Assert.Equal(PartTypeEnum.hotzone, a.getPart(Str.create("bird0")).mySequencePart.PartType);
            // bird0, the second part behind Main, comes back with z -0.0002.
            Assert.Equal(new Vector3(-2, -1, -0.0002f), a.getPart(Str.create("bird0")).mySequencePart.transform.localPosition, new Vector3Near());
            // turn counts as one sequence although it holds 8 cameras; camera 7 is the last of
            // them.
            Assert.Equal(2, a.getSequences().size());
            Assert.Equal(1, KeysAt(a.getSequence(Str.create("idle0")), 0, Bird));
            Assert.Equal(1, KeysAt(a.getSequence(Str.create("turn")).myCameras.get(7), 0, Bird));
        } finally {
            File.Delete(path);
        }
    }

    [Fact]
    public void APlainAnimationBecomesOnePartAndTheCompositeCopiesItsSequences() {
        EditableObject w = Open();
        // Loading from frame 1 of another animation stores nothing at frame 1 of the loaded one.
        AddBird(w, 1, 1);
        Click("NextButton");
        Type(w, "NameInput", "bird");
        Click("LoadButton");
        MeshAnimatorEditor e = w.getEditor();
        Assert.Equal(new[] { "Main", "bird" }, e.GetPartNames().ConvertAll(n => n.String));
        // parts[0] is the loaded animation; if it is not a MeshAnimator, as gives null and Names
        // throws.
        MeshAnimator part = e.GetAnimator().getParts()[0].mySequencePart as MeshAnimator;
        Assert.Equal(Names(part), Names(e.GetAnimator()));
        Sequence fly = e.GetAnimator().getSequence(Str.create("fly"));
        // The composite's fly counts as many frames as the part's own fly, yet stores just one key
        // frame.
        Assert.Equal(part.getSequence(Str.create("fly")).myFrames.Length, fly.myFramesCountForComposite);
        Assert.Equal(1, fly.myKeyFrames.size());
    }

    [Fact]
    public void ExitReturnsToTheLevelTheEditorWasOpenedOver() {
        GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level001"), 0, true, false);
        // The level loads asynchronously, and two frames let it finish before the checks.
        Frames(2);
        Assert.NotNull(LevelObject.getLevelObject());
        Open();
        // Opening the editor unloads the level and remembers its path for the return.
        Assert.Null(LevelObject.getLevelObject());
        Assert.Equal("Data/Levels/level001", GameContext.Levels.getPreviousStatePath().String);

        Click("ExitButton");
        Frames(2);
        Assert.False(GameContext.isEditMode());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EditableObject>());
        Assert.NotNull(LevelObject.getLevelObject());
    }

    [Fact]
    public void PartsInFrontOfMainGetPositiveZAndPartsBehindNegative() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        BaseObject a = AddBird(w, 1, 1), b = AddBird(w, -2, -1), c = AddBird(w, 2, -2);

        // Moving bird1 to z 0.5 puts it in front of Main.
        c.transform.localPosition = new Vector3(2, -2, 0.5f);
        e.SortPartNames();
        e.updatePartsZ();
        // SortPartNames orders the parts front to back, and updatePartsZ then sets z in steps of
        // 0.0001: bird1 gets +0.0001, bird -0.0001 and bird0 -0.0002. Rounding to 6 places hides
        // float noise.
        Assert.Equal(new[] { "bird1", "Main", "bird", "bird0" }, e.GetPartNames().ConvertAll(n => n.String));
        Assert.Equal(new[] { -0.0001, -0.0002, 0.0001 }, new[] { a, b, c }.Select(o => Math.Round(o.transform.localPosition.z, 6)));
    }

    [Fact]
    public void CameraSequencesAreSerialisedAsNameSlashCamera() {
        EditableObject w = Open();
        AddBird(w, 1, 1);
        Type(w, "ValueInput", "turn");
        Click("AddCameraSequenceButton");
        JsonSerializer.Array sequences = w.getEditor().SaveAnimator(Str.create("unsaved"), null, false).Serializer.getArray("sequences");
        // Each camera becomes its own entry, named turn/ followed by its index 0 to 7, after
        // idle0.
        Assert.Equal(new[] { "idle0", "turn/0", "turn/1", "turn/2", "turn/3", "turn/4", "turn/5", "turn/6", "turn/7" },
            Enumerable.Range(0, sequences.size()).Select(i => sequences.getItem(i).getString("name", "")));
    }

    [Fact]
    public void StoringAFrameRefillsItsKeyFramesInsteadOfAddingNew() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        AddBird(w, 1, 1);
        Click("KeyAllButton");
        Sequence idle = e.GetAnimator().getCurrentSequence();
        KeyFrame stored = idle.myKeyFrames.get(0);
        ClickAt(new Vector3(1, 1));
        // RightArrow moves the bird from 1 to 1.01 before NextButton stores frame 0 again.
        Key(KeyCode.RightArrow);

        Click("NextButton");
        Assert.Equal(1, KeysAt(idle, 0, Bird));
        // Still one key at frame 0, the same instance, now holding 1.01.
        Assert.Same(stored, idle.myKeyFrames.get(0));
        Assert.Equal(1.01f, StoredX(stored), 3);
    }

    [Fact]
    public void TheSequencesPanelChoosesTheSequenceItsCameraAndAllCameras() {
        EditableObject w = Open();
        MeshAnimator a = w.getEditor().GetAnimator();
        AddBird(w, 1, 1);
        Type(w, "ValueInput", "turn");
        Click("AddCameraSequenceButton");
        ClickAt(new Vector3(1, 1));
        Key(KeyCode.RightArrow);
        Click("SequencesList");
        // Choosing Item1 leaves idle0, which first stores the moved pose, x 1.01, into its frame
        // 0.
        Click("SequencesList_Item1");
        Assert.Equal(1.01f, StoredX(a.getSequence(Str.create("idle0")).myKeyFrames.get(0)), 3);
        Assert.StartsWith("idle0 1 | ", Find<TextObjectTMP>("SequencesLabel").getText());

        // Spinning up selects camera 1 of turn; frame 1 then keys the bird in that camera only.
        Click("CameraSpinControl_Up");
        Click("NextButton");
        Sequence turn = a.getSequence(Str.create("turn"));
        Assert.Same(turn.myCameras.get(1), a.getCurrentSequence());
        Assert.Equal(1, KeysAt(turn.myCameras.get(1), 1, Bird));
        Assert.Equal(0, KeysAt(turn.myCameras.get(2), 1, Bird));
        AddBird(w, -1, -1);
        Click("AllCamerasCheckbox");
        // With all cameras on, the label shows turn once as "turn (cameras)", and KeyAll then keys
        // camera 2 as well.
        Assert.Equal("idle0 1 | turn (cameras) 10 | ", Find<TextObjectTMP>("SequencesLabel").getText());
        Click("KeyAllButton");
        Assert.Equal(1, KeysAt(turn.myCameras.get(2), 1, Bird));
    }

    [Fact]
    public void RemoveKeysDropsTheLastFrame() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        AddBird(w, 1, 1);
        Click("NextButton");
        // Moving to frame 1 keys the bird there; RemoveKeys takes that frame away and returns to
        // frame 0.
        Assert.Equal(1, KeysAt(e.GetAnimator().getCurrentSequence(), 1, Bird));
        Click("RemoveKeysButton");
        Assert.Equal(0, KeysAt(e.GetAnimator().getCurrentSequence(), 1, Bird));
        Assert.Equal(0, e.GetFrameIndex());
    }

    [Fact]
    public void AColourKeyIsAppliedOnItsFrame() {
        EditableObject w = Open();
        BaseObject bird = AddBird(w, 1, 1);
        Click("KeyAllButton");
        Click("NextButton");
        ClickAt(new Vector3(1, 1));
        // The hotzone switch at frame 1 is stored as a colour key: frame 0 shows alpha 1 and frame
        // 1 shows alpha 0.5.
        Click("TypeButton");
        Click("PrevButton");
        Assert.Equal(1f, bird.rendererHolder.getHSBA().w);
        Click("NextButton");
        Assert.Equal(0.5f, bird.rendererHolder.getHSBA().w);
    }

    [Fact]
    public void ALoadedCompositeListsItsPartsInTheirDepthOrder() {
        string name = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
        try {
            EditableObject w = Open();
            AddBird(w, 1, 1);
            // bird0 is set to z 0.5 before saving, so after loading it is listed ahead of Main.
            AddBird(w, -2, -1).transform.localPosition = new Vector3(-2, -1, 0.5f);
            Type(w, "NameInput", name);
            Key(KeyCode.LeftControl, KeyCode.S);
            Click("LoadButton");
            Assert.Equal(new[] { "bird0", "Main", "bird" }, w.getEditor().GetPartNames().ConvertAll(n => n.String));
        } finally {
            File.Delete(MeshAnimatorEditor.GetAnimationPath(name));
        }
    }

    [Fact]
    public void ShiftClickAddsAPartToTheSelectionOrTakesItOut() {
        EditableObject w = Open();
        MeshAnimatorEditor e = w.getEditor();
        BaseObject a = AddBird(w, 1, 1), b = AddBird(w, -2, -1);
        ClickAt(new Vector3(1, 1));
        // Holding Shift through the click adds bird0 to the selection instead of replacing it.
        Input.SetKeyState(KeyCode.LeftShift, true);
        ClickAt(new Vector3(-2, -1));
        Input.SetKeyState(KeyCode.LeftShift, false);
        // With two parts selected, the active part reads as the root, and one RightArrow moves
        // both by 0.01.
        Assert.Same(e.RootPart, e.GetActivePart());
        Key(KeyCode.RightArrow);
        Assert.Equal(new[] { 1.01f, -1.99f }, new[] { a, b }.Select(o => (float) Math.Round(o.transform.localPosition.x, 3)));

        Input.SetKeyState(KeyCode.LeftShift, true);
        // Shift-clicking bird at its moved x of 1.01 removes it from the selection and leaves
        // bird0 active.
        ClickAt(new Vector3(1.01f, 1));
        Input.SetKeyState(KeyCode.LeftShift, false);
        Assert.Same(e.FindPart(Str.create("bird0")), e.GetActivePart());

        Input.SetKeyState(KeyCode.LeftShift, true);
        // A second shift-click adds bird back, so Delete removes both parts.
        ClickAt(new Vector3(1.01f, 1));
        Input.SetKeyState(KeyCode.LeftShift, false);
        Key(KeyCode.Delete);
        Assert.Empty(e.GetAnimator().getParts());
    }

    /// <summary>
    /// Vectors count as equal within a distance of 1e-4; the constant hash leaves the decision to
    /// Equals alone.
    /// </summary>
    private class Vector3Near : IEqualityComparer<Vector3> {
        public bool Equals(Vector3 x, Vector3 y) { return (x - y).magnitude < 1e-4f; }
        public int GetHashCode(Vector3 v) { return 0; }
    }
}
}
