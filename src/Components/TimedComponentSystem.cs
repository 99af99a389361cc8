using Events;
using LevelLayers;
using UnityEngine;

namespace Components {
public class TimedComponentSystem : EntitySystem {
    private float myTime;
    private float myDeltaTime;
    
    public TimedComponentSystem() : base(global::A.GameContext.Entities.A(typeof(SequenceComponent))
        .a()) { }
    
    public override void update(float h) {
        // Time and delta come from GameTime, not from the passed delta, and are read once so every
        // entity sees the same values.
        myTime = global::A.GameTime.E(true);
        myDeltaTime = global::A.GameTime.B();
        base.update(h);
    }
    
    protected override void ProcessEntity(EntityBase h, float p) {
        var component = h.getComponent<SequenceComponent>(SequenceComponent.byh);
        // Only components flagged isEnabled whose object is active in the hierarchy are updated.
        if (component.byk && component.byj.isActiveDeeply()) {
            component.byj.update(myTime, myDeltaTime);
        }
    }
}
}
