using LevelLayers;

namespace Components {
/// <summary>
/// Marks an animated entity for a refresh after its frame changed.
/// </summary>
public class UpdateComponent : ComponentType {
    public static readonly int TypeId = indexOf(typeof(UpdateComponent));
    private bool myDirty;

    public void SetDirty(bool d) { myDirty = d; }
}
}
