using System.Collections.Generic;

namespace A {
/// <summary>Advances running tweens each frame and drops finished ones.</summary>
public static class TweenRunner {
    private static readonly List<Tween> ourTweens = new List<Tween>();

    public static void run(Tween tween) {
        tween.start();
        if (!ourTweens.Contains(tween)) ourTweens.Add(tween);
    }

    /// <summary>Called by the boot each frame.</summary>
    public static void update() {
        foreach (var tween in ourTweens.ToArray()) tween.update();
        ourTweens.RemoveAll(t => t.isFinished());
    }
}
}
