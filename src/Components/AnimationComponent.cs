using LevelLayers;
using ni.animation.mesh;

namespace Components {
/// <summary>
/// The entity's animator. followRotation: the camera follows the facing (CameraFollowSystem).
/// </summary>
public class AnimationComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(AnimationComponent));
    public bool followRotation = true;
    public bool autoPlay = true;
    private MeshAnimator myAnimator;

    public MeshAnimator getAnimator() { return myAnimator; }

    public void SetAnimator(MeshAnimator animator) { myAnimator = animator; }
}
}
