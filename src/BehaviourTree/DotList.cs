/*
 * A FixedSizeList under another name, adding no members of its own.
 */
namespace BehaviourTree {
public class DotList<T> : FixedSizeList<T> {
    public DotList(int capacity) : base(capacity) {
    }
}
}
