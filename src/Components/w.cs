using LevelLayers;

namespace Components {
/// <summary>
/// Actor component: actor is updated each frame while isEnabled (ActorUpdateSystem).
/// </summary>
public class w : ComponentType {
    public static readonly int ccu = indexOf(typeof(w));
    public bool ccw = true;
    public Actor ccv;
}
}
