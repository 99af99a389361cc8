using System;
using System.Collections.Generic;
using BehaviourTree;

namespace LevelLayers {
public class ComponentRegistry {
    private readonly PriorityComparer myComparer = new PriorityComparer();
    private readonly FixedSizeList<Q> myComponents = new FixedSizeList<Q>(16);
    private readonly Dictionary<Type, Q> myComponentsByType = new Dictionary<Type, Q>();
    private s myOwner;
    
    public ComponentRegistry(s cr) {
        myOwner = cr;
    }
    
    /// <summary>
    /// One system per concrete type: an existing one is removed, with the owner notified, before
    /// the new one is added. The list is then re-sorted by priority.
    /// </summary>
    public Q Add<T>(Q s) where T : Q {
        var type = s.GetType();
        // The lookup uses the runtime type of s, not T.
        var p = GetComponent<T>(type);
        if (p != null) Remove(p);
        myComponents.put(s);
        myComponentsByType.Add(type, s);
        myComponents.sort(myComparer);
        myOwner.A(s);
        return s;
    }

    public void Remove(Q s) {
        // Removing a system that is not in the list does nothing.
        if (!myComponents.remove(s)) return;
        
        myComponentsByType.Remove(s.GetType());
        myOwner.a(s);
    }
    
    public T GetComponent<T>(Type h) where T : Q {
        myComponentsByType.TryGetValue(h, out var p);
        return (T) p;
    }
    
    public FixedSizeList<Q> GetSortedComponents() {
        return myComponents;
    }
    
    public class PriorityComparer : IComparer<Q> {
        public int Compare(Q h, Q p) {
            // Ascending by priority. Equal priorities compare as 0, so their order depends on the sort.
            if (h.bwi <= p.bwi) return h.bwi == p.bwi ? 0 : -1;
            return 1;
        }
    }
}
}
