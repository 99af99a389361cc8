using ni.game.based;
using UnityEngine;

namespace A {
public static class TweenFactory {
    /// <summary>
    /// Scales the object from 0 up to its current scale (hide false), or from it down to 0
    /// (hide true).
    /// </summary>
    public static Tween createScaleTo(BaseObject target, bool hide, float duration) {
        Transform transform = target.transform;
        Vector3 scale = transform.localScale;
        return new Tween(duration, k => transform.localScale = scale * (hide ? 1f - k : k));
    }

    /// <summary>
    /// Scales the transform from its current scale to that scale times factor; with repeat it
    /// does so repeatCount more times, each time from the start scale.
    /// </summary>
    public static Tween createScaleTo(Transform target, float duration, float factor, bool repeat, float repeatCount) {
        Vector3 from = target.localScale;
        return new Tween(duration, k => target.localScale = from * (1f + (factor - 1f) * k), repeat ? (int) repeatCount : 0);
    }

    /// <summary>Fades the renderer's alpha from one value to another; flag and arg are not used.</summary>
    public static Tween createAlphaTo(RendererHolder target, bool flag, float from, float to, float duration, object arg) {
        return new Tween(duration, k => target.setAlpha(from + (to - from) * k));
    }
}
}
