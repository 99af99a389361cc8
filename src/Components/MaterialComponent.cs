using LevelLayers;

namespace Components {
/// <summary>
/// Marker component of animation-editor parts.
/// </summary>
public class MaterialComponent : ComponentType { }
}
