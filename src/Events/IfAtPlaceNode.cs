using BehaviourTree;

namespace Events {
public class IfAtPlaceNode : Node {
    public IfAtPlaceNode() : base("IfAtPlace") { }

    public override NodeStatus Evaluate(EditablePart h, TreeRunner p, NodeStatus q = NodeStatus.B) {
        // Returns A once isFollowing is false, which PathFollowSystem sets when the path ends; returns a
        // while still following.
        if (!h.getComponent<Components.PathComponent>(Components.PathComponent.cae).caf) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
