using LevelLayers;
using BehaviourTree;

namespace Events {
/// <summary>
/// Base for systems that process every entity matching a filter on each update.
/// </summary>
public abstract class EntitySystem : LevelLayers.Q {
    private readonly LevelLayers.q myFilter;
    protected DotList<EntityBase> entities;

    protected abstract void ProcessEntity(EntityBase h, float p);

    protected EntitySystem(LevelLayers.q h, int p = 0) : base(p) {
        myFilter = h;
    }

    public override void A(LevelLayers.n h) {
        // The list exists only between attach and detach; calling update after detach would
        // dereference null.
        entities = h.a(myFilter);
    }

    public override void a(LevelLayers.n h) {
        entities = null;
    }

    public override void update(float deltaTime) {
        var count = entities.size();
        var items = entities.cuw();
        // The count is read once and the loop runs backwards, so removing the current entity
        // shifts only entries that were already visited.
        for (var i = count - 1; i >= 0; i--) {
            ProcessEntity(items[i], deltaTime);
        }
    }

    public DotList<EntityBase> GetEntities() {
        return entities;
    }

    public LevelLayers.q GetFilter() {
        return myFilter;
    }
}
}
