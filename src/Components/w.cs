using LevelLayers;

namespace Components {
/// <summary>
/// Actor component: ccv is updated each frame while ccw (ActorUpdateSystem).
/// </summary>
public class w : ComponentType {
    public static readonly int ccu = indexOf(typeof(w));
    public bool ccw = true;
    public Actor ccv;
}
}
