using ni.game.logic.workqueue;
using BehaviourTree;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class IsWorkResultNode : Node {
    private Str myResult;

    public IsWorkResultNode(Str a) : base("IsWorkResult") { myResult = a; }

    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var w = k.getComponent<Components.WorkerComponent>(Components.WorkerComponent.ccl);
        var role = k.getComponent<Components.RoleComponent>(Components.RoleComponent.bzc).bzd.getRole();
        // With no current work (ccm null) the node returns a; otherwise it compares this role's
        // result.
        if (w.ccm != null && w.ccm.getActorData(role).myResult == myResult) {
            return NodeStatus.A;
        }
        return NodeStatus.a;
    }
}
}
