/*
 * Matches entities that have a NameComponent and does nothing with them, although each update
 * still walks the matched list.
 */
using Events;
using LevelLayers;
using ni.game.based;
using ni.game.logic;
using ni.utils.math;
using UnityEngine;

namespace Components {
public class NoOpSystem : EntitySystem {
    public NoOpSystem() :
        base(global::A.GameContext.Entities.createFilterBuilder(typeof(NameComponent))
            .build()) { }

    protected override void ProcessEntity(EntityBase entity, float deltaTime) {}
}
}
