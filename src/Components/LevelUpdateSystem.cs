using Events;
using LevelLayers;
using ni.game.based;

namespace Components {
public class LevelUpdateSystem : EntitySystem {
    public LevelUpdateSystem() :
        base(global::A.GameContext.Entities.A(typeof(L))
            .a()) { }

    public override void update(float h) {
        // Outside a level no LevelUpdateComponent is updated at all.
        if (!LevelManager.InLevel) return;

        base.update(h);
    }

    protected override void ProcessEntity(EntityBase h, float p) {
        h.getComponent<L>(L.byf).byg.B();
    }
}
}
