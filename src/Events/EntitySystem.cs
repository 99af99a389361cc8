using LevelLayers;
using BehaviourTree;

namespace Events {
/// <summary>
/// Base for systems that process every entity matching a filter on each update.
/// </summary>
public abstract class EntitySystem : LevelLayers.Q {
    private readonly LevelLayers.q myFilter;
    protected DotList<EntityBase> entities;

    protected abstract void ProcessEntity(EntityBase entity, float deltaTime);

    protected EntitySystem(LevelLayers.q filter, int priority = 0) : base(priority) {
        myFilter = filter;
    }

    public override void A(LevelLayers.n world) {
        // The list exists only between attach and detach; calling update after detach would
        // dereference null.
        entities = world.a(myFilter);
    }

    public override void a(LevelLayers.n world) {
        entities = null;
    }

    public override void update(float deltaTime) {
        var count = entities.size();
        var items = entities.getItems();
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
