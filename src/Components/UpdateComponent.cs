using LevelLayers;

namespace Components {
/// <summary>
/// Marks an animated entity for a refresh after its frame changed; nothing here refreshes on the
/// mark, so it is not kept.
/// </summary>
public class UpdateComponent : ComponentType {
    public static readonly int TypeId = indexOf(typeof(UpdateComponent));

    public void SetDirty(bool d) { }
}
}
