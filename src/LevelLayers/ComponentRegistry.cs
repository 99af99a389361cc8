/*
 * Keeps a world's systems, one per runtime type, in a list sorted by ascending priority. It tells
 * its owner whenever a system is added or removed.
 */
using System;
using System.Collections.Generic;
using BehaviourTree;

namespace LevelLayers {
public class ComponentRegistry {
    private readonly PriorityComparer myComparer = new PriorityComparer();
    private readonly FixedSizeList<SystemBase> mySystems = new FixedSizeList<SystemBase>(16);
    private readonly Dictionary<Type, SystemBase> mySystemsByType = new Dictionary<Type, SystemBase>();
    private SystemOwner myOwner;
    
    public ComponentRegistry(SystemOwner owner) {
        myOwner = owner;
    }
    
    /// <summary>
    /// Any system of the same runtime type is removed first, and the whole list is re-sorted after
    /// each add.
    /// </summary>
    public SystemBase Add<T>(SystemBase system) where T : SystemBase {
        var type = system.GetType();
        var existing = GetSystem<T>(type);
        if (existing != null) Remove(existing);
        mySystems.put(system);
        mySystemsByType.Add(type, system);
        mySystems.sort(myComparer);
        myOwner.systemAdded(system);
        return system;
    }

    public void Remove(SystemBase system) {
        // Removing a system that is not in the list does nothing, and the owner is not notified.
        if (!mySystems.remove(system)) return;
        
        mySystemsByType.Remove(system.GetType());
        myOwner.systemRemoved(system);
    }
    
    public T GetSystem<T>(Type type) where T : SystemBase {
        mySystemsByType.TryGetValue(type, out var system);
        return (T) system;
    }
    
    public FixedSizeList<SystemBase> GetSortedSystems() {
        return mySystems;
    }
    
    public class PriorityComparer : IComparer<SystemBase> {
        public int Compare(SystemBase x, SystemBase y) {
            // Ascending by priority. Equal priorities compare as 0, so their order depends on the sort.
            if (x.priority <= y.priority) return x.priority == y.priority ? 0 : -1;
            return 1;
        }
    }
}
}
