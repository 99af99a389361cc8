using BehaviourTree;
using ni.game.based;

namespace Components {
/// <summary>
/// A scene object that ticks its brain each frame (ActorUpdateSystem).
/// </summary>
public class Actor : BaseObject {
    public TreeRunner runner;

    public virtual void _update() {
        if (runner != null) runner.Tick();
    }
}
}
