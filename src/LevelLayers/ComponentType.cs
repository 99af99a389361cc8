using System;
using System.Collections.Generic;
using System.Reflection;
using ni.utils.str;

namespace LevelLayers {
/// <summary>
/// Base of all components. Each component class gets an index on first use; entities store
/// their components by that index.
/// </summary>
public abstract class ComponentType {
    private static readonly Dictionary<Type, int> ourIndices = new Dictionary<Type, int>();

    public static int indexOf(Type t) {
        if (!ourIndices.TryGetValue(t, out var index)) {
            index = ourIndices.Count;
            ourIndices.Add(t, index);
        }
        return index;
    }

    internal static int count() { return ourIndices.Count; }

    /// <summary>
    /// Called when the component goes back to its pool: restores the state of a new instance.
    /// </summary>
    public virtual void reset() {
        copyFields((ComponentType) Activator.CreateInstance(GetType()), true);
    }

    /// <summary>
    /// Copies the instance fields of another component of the same type; without all, only
    /// plain values (numbers, flags, vectors, strings).
    /// </summary>
    internal void copyFields(ComponentType from, bool all) {
        for (var t = GetType(); t != typeof(ComponentType); t = t.BaseType) {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (all || f.FieldType.IsValueType || f.FieldType == typeof(string) || f.FieldType == typeof(Str)) {
                    f.SetValue(this, f.GetValue(from));
                }
            }
        }
    }
}
}
