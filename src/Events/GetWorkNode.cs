using BehaviourTree;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace Events {
public class GetWorkNode : Node {
    public GetWorkNode() : base("GetWork") { }
    
    private static ColorStackMap<Str, float> lastGetWorkAttempt = new ColorStackMap<Str, float>();

    public override NodeStatus Evaluate(EditablePart h, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var workProcessor = h.getComponent<Components.WorkerComponent>(Components.WorkerComponent.ccl);
        var myWorkerBaseDataEntity = h.getComponent<Components.RoleComponent>(Components.RoleComponent.bzc);
        var role = myWorkerBaseDataEntity.bzd.getRole();
        
        // While work is held, not flagged isCancelled, and its result for this role is bagResult, no new
        // work is requested.
        if (workProcessor.ccm != null && !workProcessor.ccp && workProcessor.ccm.getActorData(role).myResult == ni.game.logic.SystemStrings.str_bagResult) {
            return NodeStatus.a;
        }
        var role2 = h.getComponent<Components.RoleComponent>(Components.RoleComponent.bzc).bzd.getRole();
        var porto = global::A.GameTime.E(true);
        var someTime = lastGetWorkAttempt.get(role2);
        // Throttled per role to one request per 0.25 time units. The map is static, so one
        // worker's attempt delays every worker of the same role.
        if (porto - someTime < 0.25f) {
            return NodeStatus.a;
        }
        lastGetWorkAttempt.add(role2, porto);
        // The worker is freed from any earlier assignment before it tries to accept new work.
        UnitWorkQueue.freeWorker(role2, h);
        if (UnitWorkQueue.acceptWork(role2, h)) {
            return NodeStatus.A;
        }
        return NodeStatus.a;
    }
}
}
