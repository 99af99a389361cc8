using Events;
using LevelLayers;

namespace Components {
public class ActorUpdateSystem : EntitySystem {
    public ActorUpdateSystem() :
        base(global::A.GameContext.Entities.A(typeof(w))
            .a()) { }

    protected override void ProcessEntity(EntityBase h, float p) {
        var actor = h.getComponent<w>(w.ccu);
        // Only actors flagged isEnabled whose object is active in the hierarchy get _update.
        if (actor.ccw && actor.ccv.isActiveDeeply()) {
            actor.ccv._update();
        }
    }
}
}
