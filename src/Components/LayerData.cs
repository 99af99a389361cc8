using LevelLayers;

namespace Components {
/// <summary>
/// The level layer the entity belongs to.
/// </summary>
public class LayerData : ComponentType {
    public static readonly int Key = indexOf(typeof(LayerData));
    public int myLayerIndex;
}
}
