using LevelLayers;

namespace Components {
/// <summary>
/// Whether an animation part plays; nothing here stops a part, so every part plays.
/// </summary>
public class ActiveComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(ActiveComponent));

    public bool isActive() { return true; }
}
}
