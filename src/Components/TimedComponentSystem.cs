/*
 * Updates each enabled and active SequenceComponent using the game clock rather than the frame
 * delta passed to the system.
 */
using Events;
using LevelLayers;
using UnityEngine;

namespace Components {
public class TimedComponentSystem : EntitySystem {
    private float myTime;
    private float myDeltaTime;
    
    public TimedComponentSystem() : base(global::A.GameContext.Entities.createFilterBuilder(typeof(SequenceComponent))
        .build()) { }
    
    /// <summary>
    /// Time and delta are read once, before the pass, so every entity in the same frame gets
    /// identical values.
    /// </summary>
    public override void update(float deltaTime) {
        myTime = global::A.GameTime.getTime(true);
        myDeltaTime = global::A.GameTime.getDelta();
        base.update(deltaTime);
    }
    
    protected override void ProcessEntity(EntityBase entity, float deltaTime) {
        var component = entity.getComponent<SequenceComponent>(SequenceComponent.Key);
        // Only components flagged isEnabled whose object is active in the hierarchy are updated.
        if (component.isEnabled && component.updatable.isActiveDeeply()) {
            component.updatable.update(myTime, myDeltaTime);
        }
    }
}
}
