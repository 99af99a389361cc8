/*
 * Builds entities and components from pools. createEntity takes a pooled entity, gives it the next
 * id from a static counter and returns it wrapped in an EditablePart. Components come from a pool
 * kept per type. addEntity and removeEntity pass the unwrapped entity to the base world, and
 * removal first sets its id to -1.
 */
using System;
using System.Collections.Generic;
using ni.algo.cache;
using LevelLayers;

namespace Events {
public class EntityFactory : LevelLayers.EntityWorld {
    private readonly EntityPool myEntitiesPool;
    private readonly TypePoolRegistry myComponentPools;
    
    /// <summary>
    /// Static, so ids keep rising across all EntityFactory instances. It starts at 0, and this
    /// class never resets it.
    /// </summary>
    private static long myNextEntityId;
    
    public EntityFactory(int entitiesCapacity = 1024, int componentsCapacity = 1024) {
        myComponentPools = new TypePoolRegistry(componentsCapacity, 8096);
        myEntitiesPool = new EntityPool(entitiesCapacity, myComponentPools);
    }

    public override T createComponent<T>(Type type) {
        return myComponentPools.Acquire<T>(type);
    }

    public override EntityBase createEntity() {
        var entity = myEntitiesPool.allocPooledObject() as EntityBase;
        long id = myNextEntityId;
        myNextEntityId = id + 1L;
        return new EditablePart(entity, id);
    }

    /// <summary>
    /// Only entities that came from this factory's own entity pool are returned to it; any other
    /// entity is just released by the base.
    /// </summary>
    protected override void releaseEntity(EntityBase entity) {
        base.releaseEntity(entity);
        if (entity is EntityPool.PooledEntity pooled && pooled.pool == myEntitiesPool) myEntitiesPool.dispose(pooled);
    }
    
    public override void addEntity(EntityBase entity) { base.addEntity(entity.unwrap()); }
    
    public override void removeEntity(EntityBase entity) {
        var wrapped = entity.unwrap();
        wrapped.setId(-1L);
        base.removeEntity(wrapped);
    }

    private class TypedObjectPool : ObjectsPool, ICreator, IDisposer {
        private readonly Type myType;
        
        public TypedObjectPool(Type type, int capacity) {
            myType = type;
            _init(string.Empty, capacity, this, null, null);
        }

        public object create(string name) { return Activator.CreateInstance(myType); }
        public object create() { return Activator.CreateInstance(myType); }

        public string getAllocatorName() {
            return string.Empty;
        }
    }
    
    public class TypePoolRegistry {
        private readonly Dictionary<Type, TypedObjectPool> myPools;
        private readonly int myPoolCapacity;

        public TypePoolRegistry(int capacity, int p) {
            myPoolCapacity = capacity;
            myPools = new Dictionary<Type, TypedObjectPool>();
        }

        /// <summary>
        /// A pool is created the first time a type is requested, and every pool gets the same
        /// capacity. The cast to T throws if the created object is not a T.
        /// </summary>
        public T Acquire<T>(Type type) {
            myPools.TryGetValue(type, out var pool);
            if (pool == null) {
                pool = new TypedObjectPool(type, myPoolCapacity);
                myPools.Add(type, pool);
            }

            return (T) pool.allocPooledObject();
        }

        public void Release(ComponentType component) {
            if (component == null) throw new LevelLayers.EntityException("component cannot be null.");

            myPools.TryGetValue(component.GetType(), out var pool);
            if (pool == null) {
                return;
            }
            pool.dispose(component);
        }
    }
}
}
