using System.Collections.Generic;
using ni.utils.str;

namespace BehaviourTree {
/// <summary>Values and actions stored by key for a unit's behaviour tree.</summary>
public class Blackboard {
    private readonly Dictionary<Str, object> myValues = new Dictionary<Str, object>();

    /// <summary>The value stored under key, or null.</summary>
    public object getValue(Str key) {
        myValues.TryGetValue(key, out var value);
        return value;
    }

    public void setValue(Str key, object value) {
        myValues[key] = value;
    }
}
}
