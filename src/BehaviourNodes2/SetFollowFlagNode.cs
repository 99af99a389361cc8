using BehaviourTree;
using Events;
using ni.utils.str;

namespace BehaviourNodes2 {
public class SetFollowFlagNode : Node {
    private readonly bool myFollow;
    
    public SetFollowFlagNode(bool a) : base("SetFollowFlag") { myFollow = a; }
    
    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        // True makes PathFollowSystem resume from the saved index; false stops it without running
        // the completion callback.
        k.getComponent<Components.PathComponent>(Components.PathComponent.Key).isFollowing = myFollow;
        return NodeStatus.A;
    }
}
}
