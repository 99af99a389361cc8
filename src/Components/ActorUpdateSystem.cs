using Events;
using LevelLayers;

namespace Components {
public class ActorUpdateSystem : EntitySystem {
    public ActorUpdateSystem() :
        base(global::A.GameContext.Entities.createFilterBuilder(typeof(ActorComponent))
            .build()) { }

    protected override void ProcessEntity(EntityBase entity, float deltaTime) {
        var component = entity.getComponent<ActorComponent>(ActorComponent.Key);
        // Only actors flagged isEnabled whose object is active in the hierarchy get _update.
        if (component.isEnabled && component.actor.isActiveDeeply()) {
            component.actor._update();
        }
    }
}
}
