using Events;

namespace Components {
public abstract class ResettableSystem : EntitySystem {
    protected ResettableSystem(LevelLayers.FamilyFilter filter, int priority = 0) : base(filter, priority) { }

    public override void update(float deltaTime) {
        base.update(deltaTime);
        // setProcessing(false) runs after every full pass over the entities.
        setProcessing(false);
    }
}
}
