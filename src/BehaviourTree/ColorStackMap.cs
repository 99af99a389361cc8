using System.Collections.Generic;

namespace BehaviourTree {
/// <summary>
/// Map whose get gives the default value for a missing key and whose add overwrites.
/// </summary>
public class ColorStackMap<K, V> {
    private readonly Dictionary<K, V> myItems = new Dictionary<K, V>();

    public V get(K key) {
        myItems.TryGetValue(key, out var value);
        return value;
    }

    public void add(K key, V value) {
        myItems[key] = value;
    }

    public void Remove(K key) {
        myItems.Remove(key);
    }

    public void Clear() {
        myItems.Clear();
    }
}
}
