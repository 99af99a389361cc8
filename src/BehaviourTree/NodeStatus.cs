namespace BehaviourTree {
/// <summary>A = success, a = failure, B = running (still pending).</summary>
public enum NodeStatus {
    A,
    a,
    B
}
}
