using LevelLayers;

namespace Components {
/// <summary>
/// Whether an animation part plays (a key frame's play/stop command).
/// </summary>
public class ActiveComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(ActiveComponent));
    private bool myActive = true;

    public bool isActive() { return myActive; }
}
}
