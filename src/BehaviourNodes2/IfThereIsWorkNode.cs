/*
 * Behaviour-tree condition that returns A when the work queue reports work for the role read from
 * the entity's RoleComponent, and returns a otherwise.
 */
using ni.game.logic.workqueue;
using BehaviourTree;
using Events;
using ni.game.based;

namespace BehaviourNodes2 {
public class IfThereIsWorkNode : Node {
    public IfThereIsWorkNode() : base("IfThereIsWork") { }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var roleComponent = entity.getComponent<Components.RoleComponent>(Components.RoleComponent.Key);
        // An entity without a RoleComponent returns a instead of throwing.
        if (roleComponent != null && UnitWorkQueue.isThereWork(roleComponent.role.getRole())) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
