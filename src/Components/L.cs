using LevelLayers;

namespace Components {
/// <summary>
/// Level-update component: updatable.update() runs every frame while in a level.
/// </summary>
public class L : ComponentType {
    public static readonly int byf = indexOf(typeof(L));
    public LevelUpdatable byg;
}
}
