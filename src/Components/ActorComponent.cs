using LevelLayers;

namespace Components {
/// <summary>
/// Actor component: actor is updated each frame while isEnabled (ActorUpdateSystem).
/// </summary>
public class ActorComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(ActorComponent));
    public bool isEnabled = true;
    public Actor actor;
}
}
