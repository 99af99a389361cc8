/*
 * Interns texts in a static dictionary guarded by a lock, so equal text always yields the same
 * Str. Equals and GetHashCode are not overridden, so == and dictionary keys match by that shared
 * instance.
 */
using System.Collections.Generic;

namespace ni.utils.str {
/// <summary>
/// Interned string: create returns one instance per text, so Str values compare by reference.
/// </summary>
public sealed class Str {
    /// <summary>
    /// Grows with each new distinct text and is never emptied.
    /// </summary>
    private static readonly Dictionary<string, Str> ourStrings = new Dictionary<string, Str>();
    public static readonly Str Empty = create(string.Empty);

    private readonly string myText;

    private Str(string text) {
        myText = text;
    }

    /// <summary>Null gives null.</summary>
    public static Str create(string text) {
        if (text == null) return null;
        lock (ourStrings) {
            if (!ourStrings.TryGetValue(text, out var result)) {
                result = new Str(text);
                ourStrings.Add(text, result);
            }
            return result;
        }
    }

    public static bool isNullOrEmpty(Str s) {
        return s == null || s.myText.Length == 0;
    }

    public string String {
        get { return myText; }
    }

    public override string ToString() {
        return myText;
    }
}
}
