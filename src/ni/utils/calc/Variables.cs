using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc {
/// <summary>
/// The game's shared variables by name; a variable is created, with value 0, on first use.
/// </summary>
public class Variables {
    private readonly Dictionary<Str, CalcVarBase> myVariables = new Dictionary<Str, CalcVarBase>();

    public CalcVarBase getVariable(Str name) {
        if (!myVariables.TryGetValue(name, out var result)) {
            result = new CalcVarBase(name);
            myVariables.Add(name, result);
        }
        return result;
    }
}
}
