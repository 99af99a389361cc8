namespace ni.animation {
/// <summary>Format of an animation file.</summary>
public enum AnimatorType { meshAnimator }
}
