using ni.game.logic.workqueue;
using BehaviourTree;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class IsWorkResultNode : Node {
    private Str myResult;

    public IsWorkResultNode(Str result) : base("IsWorkResult") { myResult = result; }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var worker = entity.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        var role = entity.getComponent<Components.RoleComponent>(Components.RoleComponent.Key).role.getRole();
        // With no current work (work null) the node returns a; otherwise it compares this role's
        // result.
        if (worker.work != null && worker.work.getActorData(role).myResult == myResult) {
            return NodeStatus.A;
        }
        return NodeStatus.a;
    }
}
}
