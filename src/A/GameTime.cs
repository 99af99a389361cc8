namespace A {
/// <summary>
/// Game clock in seconds. Game time stops while disabled (the level editor disables it);
/// real time always runs.
/// </summary>
public static class GameTime {
    private static float myTime;
    private static float myRealTime;
    private static float myDelta;
    private static bool myEnabled = true;

    /// <summary>Now: game time when gameTime is true, real time otherwise.</summary>
    public static float getTime(bool gameTime) {
        return gameTime ? myTime : myRealTime;
    }

    /// <summary>Game-time delta of the last frame.</summary>
    public static float getDelta() {
        return myDelta;
    }

    public static void setEnabled(bool enabled) {
        myEnabled = enabled;
    }

    /// <summary>Called by the boot each frame.</summary>
    public static void update(float dt) {
        myRealTime += dt;
        myDelta = myEnabled ? dt : 0f;
        myTime += myDelta;
    }
}
}
