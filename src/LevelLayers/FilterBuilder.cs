using System;
using ni.utils.bits;

namespace LevelLayers {
/// <summary>
/// Builds a family filter from component types: the family requires all of them.
/// </summary>
public class FilterBuilder {
    private readonly Bits myBits = new Bits();

    public FilterBuilder(params Type[] types) {
        foreach (var t in types) myBits.set(ComponentType.indexOf(t));
    }

    public FamilyFilter build() { return new FamilyFilter(myBits); }
}
}
