using ni.utils.str;

namespace BehaviourTree {
/// <summary>Finds behaviour-tree nodes by name (null when unknown).</summary>
public interface NodeLibrary {
    Node Find(Str name);
}
}
