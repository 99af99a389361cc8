using LevelLayers;

namespace Components {
/// <summary>
/// A unit; useGameTime: it moves by the game-time delta (PathFollowSystem).
/// </summary>
public class UnitComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(UnitComponent));
    public bool useGameTime;
}
}
