/*
 * Exercises the map screen end to end through the shared Game test helpers. Each test rebuilds
 * saved progress in PlayerPrefs through boot, starts the game, then drives it with clicks, hovers,
 * key presses and frame steps before asserting on objects found by name. The small helpers here
 * wrap those calls: click moves one frame after clicking, while hover does not. Because
 * PlayerPrefs and GameContext are global, every test starts from its own boot call and must not
 * rely on what an earlier test left behind.
 */
using System;
using A;
using dracula.ui;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using UnityEngine;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
/// <summary>
/// xUnit never runs two tests of one collection in parallel, which these tests need because they
/// all share PlayerPrefs, GameContext and the loaded scene.
/// </summary>
[Collection("Game")]
public class MapTests {
    /// <summary>
    /// Prefix of every progress key boot writes, for example "profile0_STARS_LEVEL_1".
    /// </summary>
    const string Profile = "profile0";

    /// <summary>A fresh boot with the given levels passed (3 stars each), run until the map is up.</summary>
    static void boot(int passed, bool extraMode = false) {
        // Wiping first makes the progress exactly what this call sets: boot(2) leaves levels 1 and
        // 2 with 3 stars and nothing else, so successive boots in one test are not cumulative.
        PlayerPrefs.DeleteAll();
        for (int i = 1; i <= passed; i++) PlayerPrefs.SetInt(Profile + "_STARS_LEVEL_" + i, 3);
        // The bonus tests set this flag, and with it the map counts out of 52 levels instead of 3.
        if (extraMode) PlayerPrefs.SetInt(Profile + "_EXTRA_MODE", 1);
        // Runs after the keys are written so the map reads the new progress when it is built.
        Boot(5);
    }

    /// <summary>
    /// Only aims without clicking or stepping a frame, so fade tests count their own frames from
    /// this point.
    /// </summary>
    static void hover(BaseObject o) => AimAt(o.getHoverCollider().bounds.center);

    static void click(BaseObject o) {
        ClickAt(o.getHoverCollider().bounds.center);
        // One frame lets the click be handled before the caller asserts.
        Frames(1);
    }

    /// <summary>
    /// Reads 1 while a tutorial box is open and 0 once it is closed.
    /// </summary>
    static float tutorialVar() => GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).getValue();

    static void closeTutorial() => click(Find<DraculaTutorialWindow>("DraculaTutorialWindow"));

    /// <summary>
    /// Checks the animator for null first, so a button without a mesh animator gives false instead
    /// of throwing.
    /// </summary>
    static bool hasMesh(MeshAnimatorObject o, string mesh) => o.myMeshAnimator != null && o.myMeshAnimator.name == mesh;

    [Fact]
    public void MapShowsSavedProgressStarsAndLockedLevels() {
        // With level 1 passed, level 2 is the next one, shown with mapico2 and no label, and level
        // 3 is locked, shown with mapico1 and its stars hidden.
        boot(1);
        Assert.Equal("Passed 1 of 3", Find<TextObjectTMP>("InfoText").getText());
        var b1 = Find<NIButtonMesh>("PlayLevelButton1");
        Assert.Equal(3, b1.getChildByName<MeshAnimatorObject>("starsIcon").myMeshAnimator.getFrame());
        Assert.True(hasMesh(Find<NIButtonMesh>("PlayLevelButton2"), "mapico2"));
        Assert.Null(Find<TextObjectTMP>("PlayLevelText2"));
        var b3 = Find<NIButtonMesh>("PlayLevelButton3");
        Assert.True(hasMesh(b3, "mapico1"));
        Assert.False(b3.getChildByName<MeshAnimatorObject>("starsIcon").gameObject.activeSelf);
        closeTutorial();
        // Clicking the locked level 3 must leave the map open, even after two more frames.
        click(b3);
        Frames(2);
        Assert.NotNull(Find<DraculaMapWindow>("DraculaMapWindow"));
    }

    [Fact]
    public void HoveringALevelButtonFadesItsPopupInAndLeavingFadesItOut() {
        boot(0);
        closeTutorial();
        hover(Find<NIButtonMesh>("PlayLevelButton1"));
        var popup = Find<MapInfoPopup>("MapInfoPopup");
        Assert.Equal("Level 1", popup.getChildByName<TextObjectTMP>("PopupText").getText());
        // The popup starts fully transparent and is opaque 16 frames later, and it fades out over
        // the same 16 frames once another button is hovered.
        Assert.Equal(0f, popup.rendererHolder.getColor().a);
        Frames(16);
        Assert.Equal(1f, popup.rendererHolder.getColor().a);
        hover(Find<NIButtonMesh>("PlayButton"));
        // Right after the hover moves away the popup is still active, because it only goes once
        // the fade has finished.
        Assert.True(popup.isActive());
        Frames(16);
        Assert.False(popup.isActive());
    }

    [Fact]
    public void BonusButtonsFollowTheProgressThresholds() {
        boot(30, true);
        Assert.Equal("Passed 30 of 52", Find<TextObjectTMP>("InfoText").getText());
        // With 30 levels passed, the first three bonus buttons show their icons and no resource
        // counter exists yet.
        Assert.True(hasMesh(Find<NIButtonMesh>("BonusButton0"), "ointmenticolarge"));
        Assert.True(hasMesh(Find<NIButtonMesh>("BonusButton1"), "impermeabilitypowdericolarge"));
        Assert.True(hasMesh(Find<NIButtonMesh>("BonusButton2"), "defiicons"));
        Assert.Null(Find<TextObjectTMP>("ResourceCount"));

        boot(49, true);
        // At 49 passed, BonusBack0 is gone and button 7 shows a count of x3; one more passed level
        // also removes BonusBack7.
        Assert.Null(Find<MeshAnimatorObject>("BonusBack0"));
        Assert.True(hasMesh(Find<NIButtonMesh>("BonusButton7"), "youthpotionicolarge"));
        Assert.Equal("x3", Find<TextObjectTMP>("ResourceCount").getText());

        boot(50, true);
        Assert.Null(Find<MeshAnimatorObject>("BonusBack7"));
    }

    [Fact]
    public void PlayLoadsTheFirstUnpassedLevelWithEntitiesOnLayers() {
        boot(1);
        closeTutorial();
        click(Find<NIButtonMesh>("PlayButton"));
        EELevelObject level = Level;
        // One passed level makes Play load level 2 rather than level 1.
        Assert.Equal(2, level.getLevelNum());
        Assert.Null(Find<DraculaMapWindow>("DraculaMapWindow"));
        Assert.Equal("house", level.getChildByName<BaseObject>("Layer0").transform.GetChild(0).name);
        Assert.Equal(1, level.getChildByName<BaseObject>("Layer2").transform.childCount);
        Assert.Single(level.getEntities(1));
    }

    [Fact]
    public void ALevelButtonPlaysItsOwnLevel() {
        boot(1);
        closeTutorial();
        click(Find<NIButtonMesh>("PlayLevelButton1"));
        Assert.Equal(1, LevelObject.getLevelObject().getLevelNum());
    }

    [Fact]
    public void ASecondClickDoesNothing() {
        boot(0);
        int loads = 0;
        // Counts every LevelLoadedEvent on the shared bus, so repeated clicks show up as extra
        // loads.
        GameContext.EventBus.registerListener<LevelLoadedEvent>(e => loads++);
        var play = Find<NIButtonMesh>("PlayButton");
        var level1 = Find<NIButtonMesh>("PlayLevelButton1");
        // onLBClick is called directly, skipping hit tests and the tutorial box, and all three
        // clicks land before any frame runs.
        level1.onLBClick();
        level1.onLBClick();
        play.onLBClick();
        Frames(3);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void ATutorialStepShowsItsBoxSizedToItsTextAndClosesOnClick() {
        boot(0);
        var box = Find<DraculaTutorialWindow>("DraculaTutorialWindow");
        var text = box.getChildByName<TextObjectTMP>("TutorialText");
        Assert.Equal("Press Play to\nstart a level", text.getText());
        // The expected width is the text width minus 0.75, at least 3.5, plus 1, compared to 3
        // decimals. A text width of 3 gives max(2.25, 3.5) + 1 = 4.5, and a width of 6 gives 5.25
        // + 1 = 6.25.
        Assert.Equal(Mathf.Max(text.getTextWidth() - 0.75f, 3.5f) + 1f, box.getChildByName<Multiline>("TooltipBack").getWindowWidth(), 3);
        // The box is centred horizontally on the Play button it points at.
        Assert.Equal(Find<NIButtonMesh>("PlayButton").transform.position.x, box.transform.position.x);
        Assert.Equal(1f, tutorialVar());
        closeTutorial();
        Assert.Null(Find<DraculaTutorialWindow>("DraculaTutorialWindow"));
        Assert.Equal(0f, tutorialVar());
    }

    [Fact]
    public void MapPopupsStayHiddenWhileATutorialIsActive() {
        boot(30, true);
        hover(Find<NIButtonMesh>("PlayLevelButton1"));
        // While the first tutorial is open, hovering a level shows no popup.
        Assert.Null(Find<MapInfoPopup>("MapInfoPopup"));
        closeTutorial();
        hover(Find<NIButtonMesh>("PlayLevelButton1"));
        Assert.NotNull(Find<MapInfoPopup>("MapInfoPopup"));

        GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).setValue(1f);
        // Setting the variable by hand hides an open popup at once, without a hover.
        Assert.Null(Find<MapInfoPopup>("MapInfoPopup"));
        hover(Find<NIButtonMesh>("BonusButton0"));
        Assert.Null(Find<BonusButtonInfoPopup>("BonusButtonInfoPopup"));

        GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive).setValue(0f);
        // Hovering Play first makes the following bonus hover a fresh one, so its popup is made
        // again.
        hover(Find<NIButtonMesh>("PlayButton"));
        hover(Find<NIButtonMesh>("BonusButton0"));
        Assert.Equal("Ointment", Find<BonusButtonInfoPopup>("BonusButtonInfoPopup").getChildByName<TextObjectTMP>("PopupText").getText());
    }

    [Fact]
    public void TheMapsTutorialStepGoesWithTheMap() {
        boot(0);
        Key(KeyCode.F3);
        Assert.Null(Find<DraculaTutorialWindow>("DraculaTutorialWindow"));
        click(Find<NIButton>("ExitButton"));
        // After F3 and Exit there must be exactly one tutorial window, not a second copy.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DraculaTutorialWindow>());
    }

    [Fact]
    public void TheOptionsButtonOpensTheOptionsWindow() {
        boot(0);
        click(Find<NIButtonMesh>("OptionsButton"));
        var options = Find<DraculaOptionsWindow>("DraculaOptionsWindow");
        Assert.NotNull(options);
        // While it is open, the button opens no second one, and the level button under it takes no click.
        click(Find<NIButtonMesh>("OptionsButton"));
        // A second click on Options while the window is open must still leave only one options
        // window.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DraculaOptionsWindow>());
        click(Find<NIButtonMesh>("PlayLevelButton1"));
        Frames(2);
        // The level button is still there two frames after the click, so no level was started
        // through the open window.
        Assert.NotNull(Find<NIButtonMesh>("PlayLevelButton1"));
        click(options.getChildByName<NIButton>("CloseButton"));
        Assert.Null(Find<DraculaOptionsWindow>("DraculaOptionsWindow"));
        // It goes with the map.
        click(Find<NIButtonMesh>("OptionsButton"));
        closeTutorial();
        click(Find<NIButtonMesh>("PlayButton"));
        Frames(2);
        // Starting a level two frames after reopening the options window removes that window along
        // with the map.
        Assert.Null(Find<DraculaOptionsWindow>("DraculaOptionsWindow"));
    }

    [Fact]
    public void TheCirclesEffectRunsOnTheHighlightedEntityAndStopsOnClick() {
        boot(0);
        closeTutorial();
        click(Find<NIButtonMesh>("PlayButton"));
        BaseObject house = LevelObject.getLevelObject().getChildByName<BaseObject>("house");
        Frames(60);
        // The house's animators minus one, which leaves the two expected circles, are counted
        // after 60 frames.
        Assert.Equal(2, house.GetComponentsInChildren<ni.animation.mesh.MeshAnimator>().Length - 1);
        var face = Find<FaceTutorialBox>("FaceTutorialBox");
        // The face box is lined up on the house's x and carries its hint text.
        Assert.Equal(house.transform.position.x, face.transform.position.x);
        Assert.Equal("Workers live here", face.getChildByName<TextObjectTMP>("PopupText").getText());
        click(face);
        Assert.Null(Find<FaceTutorialBox>("FaceTutorialBox"));
        Frames(240);
        // 240 frames after the face box is clicked, no green circle is left on the house.
        Assert.Empty(Array.FindAll(house.GetComponentsInChildren<ni.animation.mesh.MeshAnimator>(), m => m.name == "circle_green"));

        // An effect of two circles starts two, 0.8 s apart, and no more.
        var level = Level;
        // Finds the worker on layer 1 by the name of its animator.
        Events.EditablePart worker = level.getEntities(1).Find(e => e.getComponent<Components.AnimationComponent>(Components.AnimationComponent.Key).getAnimator().name == "worker");
        DraculaUIHelper.addCirclesEffect(worker, SystemStrings.str_red, 2);
        Frames(150);
        BaseObject view = View(worker);
        // After 150 frames there are exactly two red circles, which shows the effect stops at the
        // count it was given.
        Assert.Equal(2, Array.FindAll(view.GetComponentsInChildren<ni.animation.mesh.MeshAnimator>(), m => m.name == "circle_red").Length);
    }

    [Fact]
    public void TheCirclesEffectEndsWithItsLevel() {
        boot(0);
        closeTutorial();
        // F3 on the frame the level loads: not even its first circle is made.
        ClickAt(Find<NIButtonMesh>("PlayButton").getHoverCollider().bounds.center);
        Key(KeyCode.F3);
        Assert.Null(Find<ni.animation.mesh.MeshAnimator>("circle_green"));
        click(Find<NIButton>("ExitButton"));
        // Two more rounds of waiting 60 frames, pressing F3 and exiting reload the level while
        // circles are live.
        for (int reload = 0; reload < 2; reload++) {
            Frames(60);
            Key(KeyCode.F3);
            click(Find<NIButton>("ExitButton"));
        }
        Frames(180);
        // After the reloads only the house, the current level's highlighted entity, has green
        // circles, and none are left on the worker.
        Assert.NotEmpty(circles("house"));
        Assert.Empty(circles("worker"));
    }

    /// <summary>
    /// Searches only the current level's child with the given name for animators named
    /// circle_green.
    /// </summary>
    static ni.animation.mesh.MeshAnimator[] circles(string owner) =>
        Array.FindAll(Level.getChildByName<BaseObject>(owner).GetComponentsInChildren<ni.animation.mesh.MeshAnimator>(), m => m.name == "circle_green");
}
}
