using LevelLayers;
using ni.game.based;

namespace Components {
/// <summary>
/// A spot entity's objects: its clickable shape, its spot and the marker made for it.
/// </summary>
public class ButtonComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(ButtonComponent));
    public Spot myShapeModel;
    public Spot spot;
    public Spot createdAnimator;
}
}
