using ni.game.logic.workqueue;
using BehaviourTree;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class IsWorkResultNode : Node {
    private Str myResult;

    public IsWorkResultNode(Str a) : base("IsWorkResult") { myResult = a; }

    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var w = k.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        var role = k.getComponent<Components.RoleComponent>(Components.RoleComponent.Key).role.getRole();
        // With no current work (work null) the node returns a; otherwise it compares this role's
        // result.
        if (w.work != null && w.work.getActorData(role).myResult == myResult) {
            return NodeStatus.A;
        }
        return NodeStatus.a;
    }
}
}
