using System;
using Events;
using LevelLayers;

namespace Components {
public class SafeUpdateSystem : EntitySystem {
    public SafeUpdateSystem() :
        base(global::A.GameContext.Entities.A(typeof(EntityObjectLink))
            .a()) { }

    protected override void ProcessEntity(EntityBase h, float p) {
        var transformable = h.getComponent<EntityObjectLink>(EntityObjectLink.Key);
        if (transformable.cbw) {
            // One entity's exception is registered and swallowed so the remaining entities still
            // update this frame.
            try {
                transformable.I();
            } catch (Exception ex) {
                global::A.GameContext.Errors.registerException(ex, "");
            }
        }
    }
}
}
