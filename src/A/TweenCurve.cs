namespace A {
/// <summary>Easing curve of a tween; only passed along (WaitForTween ignores it).</summary>
public class TweenCurve {
}
}
