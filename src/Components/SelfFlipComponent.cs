using LevelLayers;

namespace Components {
/// <summary>
/// A facing set once from the spawn dot's angle.
/// </summary>
public class SelfFlipComponent : RotationComponent {
    public static readonly int Key = indexOf(typeof(SelfFlipComponent));

    public void setAngle(float angle) { facingAngle = angle; }
}
}
