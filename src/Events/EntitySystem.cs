/*
 * Base for systems that run ProcessEntity over the entities matching a family filter. The list is
 * fetched from the world when the system is added and set to null when it is removed, so update
 * needs the system to be attached.
 */
using LevelLayers;
using BehaviourTree;

namespace Events {
public abstract class EntitySystem : LevelLayers.SystemBase {
    private readonly LevelLayers.FamilyFilter myFilter;
    protected DotList<EntityBase> entities;

    protected abstract void ProcessEntity(EntityBase entity, float deltaTime);

    protected EntitySystem(LevelLayers.FamilyFilter filter, int priority = 0) : base(priority) {
        myFilter = filter;
    }

    public override void onAddedToWorld(LevelLayers.EntityWorld world) {
        entities = world.getEntitiesFor(myFilter);
    }

    public override void onRemovedFromWorld(LevelLayers.EntityWorld world) {
        entities = null;
    }

    public override void update(float deltaTime) {
        var count = entities.size();
        var items = entities.getItems();
        // Entities are visited from the last index to the first, using the count read before the
        // loop starts.
        for (var i = count - 1; i >= 0; i--) {
            ProcessEntity(items[i], deltaTime);
        }
    }

    public DotList<EntityBase> GetEntities() {
        return entities;
    }

    public LevelLayers.FamilyFilter GetFilter() {
        return myFilter;
    }
}
}
