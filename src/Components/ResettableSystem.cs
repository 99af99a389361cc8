using Events;

namespace Components {
public abstract class ResettableSystem : EntitySystem {
    protected ResettableSystem(LevelLayers.q h, int p = 0) : base(h, p) { }

    public override void update(float h) {
        base.update(h);
        // A(false) runs after every full pass over the entities.
        A(false);
    }
}
}
