/*
 * Applies the transform of each EntityObjectLink flagged updateEveryFrame. An exception from one
 * entity is registered with the error handler, with an empty message, so the other entities are
 * still processed.
 */
using System;
using Events;
using LevelLayers;

namespace Components {
public class SafeUpdateSystem : EntitySystem {
    public SafeUpdateSystem() :
        base(global::A.GameContext.Entities.createFilterBuilder(typeof(EntityObjectLink))
            .build()) { }

    protected override void ProcessEntity(EntityBase entity, float deltaTime) {
        var transformable = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
        if (transformable.updateEveryFrame) {
            try {
                transformable.applyTransform();
            } catch (Exception ex) {
                global::A.GameContext.Errors.registerException(ex, "");
            }
        }
    }
}
}
