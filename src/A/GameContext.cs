/*
 * Holds the game's services and global flags as static state. init builds a new instance of each
 * service, clears the pause, input, edit and playing flags and empties both object registries, so
 * it must run before any service is used. Scene root objects are registered once each; those that
 * survive level reloads are also kept in a set.
 */
using System.Collections.Generic;
using ni.game.based;
using UnityEngine;

namespace A {
/// <summary>
/// The game's services and global flags; init (called by the boot) creates the services.
/// </summary>
public static class GameContext {
    public static Events.EntityFactory Entities;
    public static JobRunner Jobs;
    public static ni.events.EventBus EventBus;
    public static ErrorRegistry Errors;
    public static ni.ui.WindowManager Ui;
    public static ni.ui.shortcuts.ShortcutManager Shortcuts;
    public static LevelLoader Levels;
    public static ni.game.logic.Descriptions Descriptions;
    public static GameAssets GameAssets;
    public static ni.ui.CursorManager Cursor;
    public static Localization localization;
    public static ni.utils.calc.Variables variables;
    public static Settings settings;
    public static ni.game.based.sound.SoundManager sound;

    public static bool IsPaused;
    public static bool isInputBlocked;

    private static BootManager myBoot;
    private static ni.game.logic.GameDataSource myGameDataSource;
    private static bool myEditMode;
    private static bool myPlaying;
    /// <summary>
    /// Starts at 0 and is not reset by init, so nextDotId hands out 1, 2, 3 and onward across
    /// inits.
    /// </summary>
    private static int myLastDotId;
    private static readonly List<BaseObject> myObjects = new List<BaseObject>();
    /// <summary>
    /// Subset of myObjects; as a set, adding the same object twice has no effect.
    /// </summary>
    private static readonly HashSet<BaseObject> myKeptAlive = new HashSet<BaseObject>();

    public static void init(BootManager boot) {
        myBoot = boot;
        Entities = new Events.EntityFactory();
        Jobs = new JobRunner();
        EventBus = new ni.events.EventBus();
        Errors = new ErrorRegistry();
        Ui = new ni.ui.WindowManager();
        Shortcuts = new ni.ui.shortcuts.ShortcutManager();
        Levels = new LevelLoader();
        Descriptions = new ni.game.logic.Descriptions();
        myGameDataSource = new ni.game.logic.GameDataSource();
        GameAssets = new GameAssets();
        Cursor = new ni.ui.CursorManager();
        localization = new Localization();
        variables = new ni.utils.calc.Variables();
        settings = new Settings();
        sound = new ni.game.based.sound.SoundManager();
        IsPaused = false;
        isInputBlocked = false;
        myEditMode = false;
        myPlaying = false;
        // Cleared rather than replaced, so a list obtained earlier from getObjects is emptied too.
        myObjects.Clear();
        myKeptAlive.Clear();
    }

    public static BootManager getBoot() {
        return myBoot;
    }

    public static ni.game.logic.GameDataSource getGameDataSource() {
        return myGameDataSource;
    }

    public static bool isEditMode() {
        return myEditMode;
    }

    public static void setEditMode(bool editMode) {
        myEditMode = editMode;
    }

    public static void setPlaying(bool playing) {
        myPlaying = playing;
    }

    public static int nextDotId() {
        return ++myLastDotId;
    }

    /// <summary>Adds a scene root object.</summary>
    public static void addObject(BaseObject obj) {
        // A repeated add is ignored, keeping each object once in the list.
        if (!myObjects.Contains(obj)) myObjects.Add(obj);
    }

    /// <summary>Adds a scene root object that survives level reloads.</summary>
    public static void keepAlive(BaseObject obj) {
        // Goes through addObject first, so every kept-alive object also appears in getObjects.
        addObject(obj);
        myKeptAlive.Add(obj);
    }

    public static bool isKeptAlive(BaseObject obj) {
        return myKeptAlive.Contains(obj);
    }

    /// <summary>The scene root objects added so far, kept-alive ones included.</summary>
    public static List<BaseObject> getObjects() {
        // The live list, not a copy: changes made by a caller change the registry.
        return myObjects;
    }

    public static string getProfileKey() {
        return "profile0";
    }

    public static Camera getCamera() {
        // Unity's first enabled camera tagged MainCamera, or null when there is none.
        return Camera.main;
    }

    public static string getAppPath() {
        return Application.persistentDataPath;
    }
}
}
