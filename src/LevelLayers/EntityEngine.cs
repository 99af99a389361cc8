using System;
using System.Collections.Generic;
using BehaviourTree;
using ni.algo.cache;
using ni.utils.bits;

namespace LevelLayers {
/// <summary>
/// A family: the component indices it requires and the world's entities that have them all.
/// </summary>
public class m {
    internal readonly Bits bits;
    internal readonly DotList<EntityBase> entities = new DotList<EntityBase>(16);

    internal m(Bits bits) {
        this.bits = bits;
    }
}

/// <summary>
/// A family filter built by FilterBuilder; the world turns it into its family.
/// </summary>
public class q {
    internal readonly Bits bits;

    internal q(Bits bits) {
        this.bits = bits;
    }
}

/// <summary>
/// The entity world: its entities, the families kept up to date as entities come, go and change
/// components, and the systems, updated in priority order.
/// </summary>
public abstract class n {
    private readonly DotList<EntityBase> myEntities = new DotList<EntityBase>(16);
    private readonly List<m> myFamilies = new List<m>();
    private readonly ComponentRegistry mySystems;

    protected n() {
        mySystems = new ComponentRegistry(new s(this));
    }

    /// <summary>A fresh component of the given type.</summary>
    public abstract T A<T>(Type type);

    /// <summary>A new entity, not yet added to the world.</summary>
    public abstract EntityBase A();

    public virtual void A(EntityBase e) {
        if (e.myWorld == this) return;
        e.myWorld = this;
        myEntities.put(e);
        changed(e);
    }

    /// <summary>Removes the entity from the world and releases it (see releaseEntity).</summary>
    public virtual void a(EntityBase e) {
        var registered = e.myWorld == this;
        if (registered) {
            myEntities.remove(e);
            for (var i = 0; i < myFamilies.Count; i++) {
                if (e.c().get(i)) {
                    myFamilies[i].entities.remove(e);
                    e.c().clear(i);
                }
            }
            e.myWorld = null;
        }
        // An entity that was created but never added is released too; a released one is not.
        if (registered || e.getWrapper() != null) B(e);
    }

    /// <summary>Called when an entity is destroyed: its components go back to their pools.</summary>
    protected virtual void B(EntityBase e) {
        e.a();
    }

    public FilterBuilder A(params Type[] types) {
        return new FilterBuilder(types);
    }

    /// <summary>The live list of entities matching the filter.</summary>
    public DotList<EntityBase> a(q filter) {
        for (var i = 0; i < myFamilies.Count; i++) {
            var bits = myFamilies[i].bits;
            if (bits.containsAll(filter.bits) && filter.bits.containsAll(bits)) return myFamilies[i].entities;
        }
        var family = new m(filter.bits);
        myFamilies.Add(family);
        for (var i = 0; i < myEntities.size(); i++) {
            changed(myEntities.get(i));
        }
        return family.entities;
    }

    internal void changed(EntityBase e) {
        for (var i = 0; i < myFamilies.Count; i++) {
            var family = myFamilies[i];
            var member = e.c().get(i);
            if (e.A(family) == member) continue;
            if (member) {
                family.entities.remove(e);
                e.c().clear(i);
            } else {
                family.entities.put(e);
                e.c().set(i);
            }
        }
    }

    /// <summary>Updates every processing system, lowest priority value first.</summary>
    public void update(float dt) {
        var systems = mySystems.GetSortedComponents();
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
public abstract class Q {
    public readonly int bwi;
    private bool myProcessing = true;

    protected Q(int priority) {
        this.bwi = priority;
    }

    /// <summary>Called when the system is added to a world.</summary>
    public virtual void A(n world) { }

    /// <summary>Called when the system is removed from a world.</summary>
    public virtual void a(n world) { }

    public virtual void update(float deltaTime) { }

    public void A(bool processing) { myProcessing = processing; }

    public bool isProcessing() { return myProcessing; }
}

/// <summary>
/// Owner of a world's systems: tells each system when it is added or removed.
/// </summary>
public class s {
    private readonly n myWorld;

    public s(n world) {
        myWorld = world;
    }

    public void A(Q system) { system.A(myWorld); }

    public void a(Q system) { system.a(myWorld); }
}

/// <summary>
/// Pool of entities; removed components go back to the component pools.
/// </summary>
public class v : ObjectsPool, ICreator {
    private readonly Events.EntityFactory.TypePoolRegistry myComponents;

    public v(int capacity, Events.EntityFactory.TypePoolRegistry components) {
        myComponents = components;
        _init(string.Empty, capacity, this, null, null);
    }

    public object create(string name) { return new A(this); }
    public object create() { return new A(this); }
    public string getAllocatorName() { return string.Empty; }

    /// <summary>A pooled entity, which keeps its pool.</summary>
    public class A : EntityBase {
        public readonly v bwg;

        public A(v pool) : base(-1L) {
            this.bwg = pool;
        }

        protected override void release(ComponentType h) {
            base.release(h);
            bwg.myComponents.Release(h);
        }
    }
}

public class K : Exception {
    public K(string message) : base(message) { }
}
}
