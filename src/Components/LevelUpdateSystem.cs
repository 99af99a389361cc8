/*
 * Calls update on the updatable of every entity's LevelUpdateComponent, but only while
 * LevelManager.InLevel is true. Entities are visited in the order EntitySystem uses, from last to
 * first.
 */
using Events;
using LevelLayers;
using ni.game.based;

namespace Components {
public class LevelUpdateSystem : EntitySystem {
    public LevelUpdateSystem() :
        base(global::A.GameContext.Entities.createFilterBuilder(typeof(LevelUpdateComponent))
            .build()) { }

    public override void update(float deltaTime) {
        // Outside a level no LevelUpdateComponent is updated at all.
        if (!LevelManager.InLevel) return;

        base.update(deltaTime);
    }

    protected override void ProcessEntity(EntityBase entity, float deltaTime) {
        entity.getComponent<LevelUpdateComponent>(LevelUpdateComponent.Key).updatable.update();
    }
}
}
