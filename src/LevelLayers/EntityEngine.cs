using System;
using System.Collections.Generic;
using BehaviourTree;
using ni.algo.cache;
using ni.utils.bits;

namespace LevelLayers {
/// <summary>
/// A family: the component indices it requires and the world's entities that have them all.
/// </summary>
public class Family {
    internal readonly Bits bits;
    internal readonly DotList<EntityBase> entities = new DotList<EntityBase>(16);

    internal Family(Bits bits) {
        this.bits = bits;
    }
}

/// <summary>
/// A family filter built by FilterBuilder; the world turns it into its family.
/// </summary>
public class FamilyFilter {
    internal readonly Bits bits;

    internal FamilyFilter(Bits bits) {
        this.bits = bits;
    }
}

/// <summary>
/// The entity world: its entities, the families kept up to date as entities come, go and change
/// components, and the systems, updated in priority order.
/// </summary>
public abstract class EntityWorld {
    private readonly DotList<EntityBase> myEntities = new DotList<EntityBase>(16);
    private readonly List<Family> myFamilies = new List<Family>();
    private readonly ComponentRegistry mySystems;

    protected EntityWorld() {
        mySystems = new ComponentRegistry(new SystemOwner(this));
    }

    /// <summary>A fresh component of the given type.</summary>
    public abstract T createComponent<T>(Type type);

    /// <summary>A new entity, not yet added to the world.</summary>
    public abstract EntityBase createEntity();

    public virtual void addEntity(EntityBase e) {
        if (e.myWorld == this) return;
        e.myWorld = this;
        myEntities.put(e);
        changed(e);
    }

    /// <summary>Removes the entity from the world and releases it (see releaseEntity).</summary>
    public virtual void removeEntity(EntityBase e) {
        var registered = e.myWorld == this;
        if (registered) {
            myEntities.remove(e);
            for (var i = 0; i < myFamilies.Count; i++) {
                if (e.getFamilyBits().get(i)) {
                    myFamilies[i].entities.remove(e);
                    e.getFamilyBits().clear(i);
                }
            }
            e.myWorld = null;
        }
        // An entity that was created but never added is released too; a released one is not.
        if (registered || e.getWrapper() != null) releaseEntity(e);
    }

    /// <summary>Called when an entity is destroyed: its components go back to their pools.</summary>
    protected virtual void releaseEntity(EntityBase e) {
        e.reset();
    }

    public FilterBuilder createFilterBuilder(params Type[] types) {
        return new FilterBuilder(types);
    }

    /// <summary>The live list of entities matching the filter.</summary>
    public DotList<EntityBase> getEntitiesFor(FamilyFilter filter) {
        for (var i = 0; i < myFamilies.Count; i++) {
            var bits = myFamilies[i].bits;
            if (bits.containsAll(filter.bits) && filter.bits.containsAll(bits)) return myFamilies[i].entities;
        }
        var family = new Family(filter.bits);
        myFamilies.Add(family);
        for (var i = 0; i < myEntities.size(); i++) {
            changed(myEntities.get(i));
        }
        return family.entities;
    }

    internal void changed(EntityBase e) {
        for (var i = 0; i < myFamilies.Count; i++) {
            var family = myFamilies[i];
            var member = e.getFamilyBits().get(i);
            if (e.matches(family) == member) continue;
            if (member) {
                family.entities.remove(e);
                e.getFamilyBits().clear(i);
            } else {
                family.entities.put(e);
                e.getFamilyBits().set(i);
            }
        }
    }

    /// <summary>Updates every processing system, lowest priority value first.</summary>
    public void update(float dt) {
        var systems = mySystems.GetSortedSystems();
        for (var i = 0; i < systems.size(); i++) {
            var system = systems.get(i);
            if (system.isProcessing()) system.update(dt);
        }
    }

    public ComponentRegistry getSystems() { return mySystems; }
}

/// <summary>
/// Base of systems, with their priority; a system whose processing flag is off (setProcessing(false))
/// is skipped by the world until setProcessing(true).
/// </summary>
public abstract class SystemBase {
    public readonly int priority;
    private bool myProcessing = true;

    protected SystemBase(int priority) {
        this.priority = priority;
    }

    /// <summary>Called when the system is added to a world.</summary>
    public virtual void onAddedToWorld(EntityWorld world) { }

    /// <summary>Called when the system is removed from a world.</summary>
    public virtual void onRemovedFromWorld(EntityWorld world) { }

    public virtual void update(float deltaTime) { }

    public void setProcessing(bool processing) { myProcessing = processing; }

    public bool isProcessing() { return myProcessing; }
}

/// <summary>
/// Owner of a world's systems: tells each system when it is added or removed.
/// </summary>
public class SystemOwner {
    private readonly EntityWorld myWorld;

    public SystemOwner(EntityWorld world) {
        myWorld = world;
    }

    public void systemAdded(SystemBase system) { system.onAddedToWorld(myWorld); }

    public void systemRemoved(SystemBase system) { system.onRemovedFromWorld(myWorld); }
}

/// <summary>
/// Pool of entities; removed components go back to the component pools.
/// </summary>
public class EntityPool : ObjectsPool, ICreator {
    private readonly Events.EntityFactory.TypePoolRegistry myComponents;

    public EntityPool(int capacity, Events.EntityFactory.TypePoolRegistry components) {
        myComponents = components;
        _init(string.Empty, capacity, this, null, null);
    }

    public object create(string name) { return new PooledEntity(this); }
    public object create() { return new PooledEntity(this); }
    public string getAllocatorName() { return string.Empty; }

    /// <summary>A pooled entity, which keeps its pool.</summary>
    public class PooledEntity : EntityBase {
        public readonly EntityPool pool;

        public PooledEntity(EntityPool pool) : base(-1L) {
            this.pool = pool;
        }

        protected override void release(ComponentType component) {
            base.release(component);
            pool.myComponents.Release(component);
        }
    }
}

public class EntityException : Exception {
    public EntityException(string message) : base(message) { }
}
}
