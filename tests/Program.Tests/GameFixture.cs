using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Components;
using LevelLayers;
using ni.game.based;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests {
/// <summary>Runs every game test in one collection: from the repository root, with preferences in a temp folder.</summary>
[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

public class GameFixture {
    public GameFixture() {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Program.csproj"))) dir = dir.Parent;
        Environment.CurrentDirectory = dir.FullName;
        Environment.SetEnvironmentVariable("PROGRAM_DATA_DIR", Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N")));
    }
}

/// <summary>What the game tests do alike: boot, run frames, press keys, aim and click the mouse, find objects.</summary>
public static class Game {
    /// <summary>A new scene with only the game's boot, run for the given frames.</summary>
    public static void Boot(int frames) {
        PlayerLoop.Reset();
        new GameObject("Boot").AddComponent<dracula.DraculaBootManager>();
        Frames(frames);
    }

    /// <summary>Forgets the level editor's statics: it registers its shortcuts once a process, and each test has a new context.</summary>
    public static void ResetLevelEditor() {
        typeof(LevelEditor).GetField("shortcutsRegistered", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        LevelEditor.editorWindow = null;
        SceneUtil.onEditorClosed();
        foreach (string stack in new[] { "undoStack", "redoStack" })
            ((List<int>) typeof(LevelEditor).GetField(stack, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    public static void Frames(int n) {
        for (int i = 0; i < n; i++) PlayerLoop.RunFrame(1 / 60f);
    }

    /// <summary>Holds the keys down for a frame, then up for a frame.</summary>
    public static void Key(params KeyCode[] keys) {
        foreach (KeyCode k in keys) Input.SetKeyState(k, true);
        Frames(1);
        foreach (KeyCode k in keys) Input.SetKeyState(k, false);
        Frames(1);
    }

    /// <summary>Puts the mouse over a world point for a frame.</summary>
    public static void AimAt(Vector3 world) {
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        Input.mousePosition = new Vector3(s.x, s.y, 0);
        Frames(1);
    }

    /// <summary>Aims at a world point, then holds the left button for a frame and lets it go for a frame.</summary>
    public static void ClickAt(Vector3 world) {
        AimAt(world);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>The active object of the given name, or null.</summary>
    public static T Find<T>(string name) where T : Component {
        foreach (T c in Object.FindObjectsOfType<T>()) if (c.name == name && c.gameObject.activeInHierarchy) return c;
        return null;
    }

    public static EELevelObject Level => (EELevelObject) LevelObject.getLevelObject();

    public static EntityObjectLink Link(EntityBase e) {
        return e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
    }

    public static BaseObject View(EntityBase e) {
        return Link(e).getObject();
    }
}
}
