using BehaviourTree;

namespace Events {
public class IfAtPlaceNode : Node {
    public IfAtPlaceNode() : base("IfAtPlace") { }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        // Returns A once isFollowing is false, which PathFollowSystem sets when the path ends; returns a
        // while still following.
        if (!entity.getComponent<Components.PathComponent>(Components.PathComponent.Key).isFollowing) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
