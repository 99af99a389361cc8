using System;
using System.Collections.Generic;
using ni.algo.cache;
using LevelLayers;

namespace Events {
/// <summary>
/// Hands out pooled entities, each wrapped in a new EditablePart with a fresh id, and pooled
/// components looked up by type.
/// </summary>
public class EntityFactory : LevelLayers.n {
    private readonly v myEntitiesPool;
    private readonly TypePoolRegistry myComponentPools;
    
    /// <summary>
    /// Static, so ids keep rising across every factory in the process and are never reset.
    /// </summary>
    private static long myNextEntityId;
    
    public EntityFactory(int h = 1024, int p = 1024) {
        myComponentPools = new TypePoolRegistry(p, 8096);
        myEntitiesPool = new v(h, myComponentPools);
    }

    public override T A<T>(Type h) {
        return myComponentPools.Acquire<T>(h);
    }

    public override EntityBase A() {
        var h = myEntitiesPool.allocPooledObject() as EntityBase;
        // The id is read before the increment, so the first entity gets 0.
        long p = myNextEntityId;
        myNextEntityId = p + 1L;
        // A new wrapper is made on every call; callers hold the wrapper, while the pool holds the
        // wrapped entity.
        return new EditablePart(h, p);
    }

    protected override void B(EntityBase h) {
        base.B(h);
        // Only entities that came from this factory's own pool go back to it; any other entity is
        // left alone.
        if (h is v.A p && p.bwg == myEntitiesPool) myEntitiesPool.dispose(p);
    }
    
    /// <summary>
    /// The base receives the wrapped entity, not the wrapper.
    /// </summary>
    public override void A(EntityBase h) { base.A(h.A()); }
    
    public override void a(EntityBase h) {
        var p = h.A();
        // The id is set to -1 before base handling, so a removed entity no longer carries a live
        // id.
        p.A(-1L);
        base.a(p);
    }

    private class TypedObjectPool : ObjectsPool, ICreator, IDisposer {
        private readonly Type myType;
        
        public TypedObjectPool(Type h, int p) {
            myType = h;
            _init(string.Empty, p, this, null, null);
        }

        public object create(string h) { return Activator.CreateInstance(myType); }
        public object create() { return Activator.CreateInstance(myType); }

        public string getAllocatorName() {
            return string.Empty;
        }
    }
    
    public class TypePoolRegistry {
        private readonly Dictionary<Type, TypedObjectPool> myPools;
        private readonly int myPoolCapacity;

        public TypePoolRegistry(int h, int p) {
            myPoolCapacity = h;
            myPools = new Dictionary<Type, TypedObjectPool>();
        }

        /// <summary>
        /// A pool for a type is created on its first request, with the shared per-type capacity.
        /// </summary>
        public T Acquire<T>(Type h) {
            myPools.TryGetValue(h, out var p);
            if (p == null) {
                p = new TypedObjectPool(h, myPoolCapacity);
                myPools.Add(h, p);
            }

            return (T) p.allocPooledObject();
        }

        /// <summary>
        /// Null throws; a component whose runtime type never had a pool is ignored.
        /// </summary>
        public void Release(ComponentType h) {
            if (h == null) throw new LevelLayers.K("component cannot be null.");

            myPools.TryGetValue(h.GetType(), out var p);
            if (p == null) {
                return;
            }
            p.dispose(h);
        }
    }
}
}
