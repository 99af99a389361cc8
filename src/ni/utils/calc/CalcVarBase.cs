/*
 * Keeps a float that starts at 0 and calls every listener when setValue changes it. Listener ids
 * only grow, so the sorted dictionary runs listeners in the order they were added, and the
 * returned id removes one.
 */
using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc {
/// <summary>
/// A named float variable; listeners run, in the order added, when setValue changes the value.
/// </summary>
public class CalcVarBase {
    private readonly Str myName;
    private readonly SortedDictionary<ulong, ValueListener> myListeners = new SortedDictionary<ulong, ValueListener>();
    private ulong myNextListenerId;
    private float myValue;

    public CalcVarBase(Str name) {
        myName = name;
    }

    public Str getName() {
        return myName;
    }

    public float getValue() {
        return myValue;
    }

    public void setValue(float value) {
        float old = myValue;
        if (old == value) return;
        myValue = value;
        // Listeners run from a copy, so one added during the call misses this change, and one
        // removed during it still runs. The compare is exact, so NaN notifies on every set.
        foreach (var listener in new List<ValueListener>(myListeners.Values)) listener(this, old, value);
    }

    public ulong addValueListener(ValueListener listener) {
        ulong id = ++myNextListenerId;
        myListeners.Add(id, listener);
        return id;
    }

    public void removeValueListener(ulong id) {
        myListeners.Remove(id);
    }
}
}
