using LevelLayers;

namespace Components {
/// <summary>
/// Level-update component: updatable.update() runs every frame while in a level.
/// </summary>
public class LevelUpdateComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(LevelUpdateComponent));
    public LevelUpdatable updatable;
}
}
