using System;
using LevelLayers;

namespace Components {
/// <summary>
/// speed: the current speed (path units per 1/60 s).
/// </summary>
public class MovementComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(MovementComponent));
    public Func<float> speed;
}
}
