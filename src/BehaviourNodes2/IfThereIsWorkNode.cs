using ni.game.logic.workqueue;
using BehaviourTree;
using Events;
using ni.game.based;

namespace BehaviourNodes2 {
public class IfThereIsWorkNode : Node {
    public IfThereIsWorkNode() : base("IfThereIsWork") { }

    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var MY_WORKER = k.getComponent<Components.RoleComponent>(Components.RoleComponent.Key);
        // An entity without a RoleComponent returns a instead of throwing.
        if (MY_WORKER != null && UnitWorkQueue.isThereWork(MY_WORKER.role.getRole())) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
