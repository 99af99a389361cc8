/*
 * Behaviour-tree action that writes a fixed value into the entity's PathComponent isFollowing flag
 * and reports A. True lets PathFollowSystem move the unit along its points; false stops it.
 */
using BehaviourTree;
using Events;
using ni.utils.str;

namespace BehaviourNodes2 {
public class SetFollowFlagNode : Node {
    private readonly bool myFollow;
    
    public SetFollowFlagNode(bool follow) : base("SetFollowFlag") { myFollow = follow; }
    
    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        entity.getComponent<Components.PathComponent>(Components.PathComponent.Key).isFollowing = myFollow;
        return NodeStatus.A;
    }
}
}
