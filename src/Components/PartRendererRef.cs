using LevelLayers;
using ni.game.based;

namespace Components {
/// <summary>
/// The renderer settings of an animation-editor part.
/// </summary>
public class PartRendererRef : ComponentType {
    public static readonly int TypeId = indexOf(typeof(PartRendererRef));
    public RendererHolder renderer;
}
}
