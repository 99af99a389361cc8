/*
 * Behaviour-tree action that frees the entity from its current work and asks the work queue for
 * new work for its role. It returns A when the work is accepted.
 */
using BehaviourTree;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace Events {
public class GetWorkNode : Node {
    public GetWorkNode() : base("GetWork") { }
    
    /// <summary>
    /// Last request time per role, shared by every GetWorkNode. A role may request only once per
    /// 0.25 of game time: a request at 10.0 blocks one at 10.2. The time is stored before
    /// acceptWork runs, so a failed request also blocks the role.
    /// </summary>
    private static ColorStackMap<Str, float> lastGetWorkAttempt = new ColorStackMap<Str, float>();

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var workProcessor = entity.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        var roleComponent = entity.getComponent<Components.RoleComponent>(Components.RoleComponent.Key);
        var role = roleComponent.role.getRole();
        
        // While work is held, not flagged isCancelled, and its result for this role is bagResult, no new
        // work is requested.
        if (workProcessor.work != null && !workProcessor.isCancelled && workProcessor.work.getActorData(role).myResult == ni.game.logic.SystemStrings.str_bagResult) {
            return NodeStatus.a;
        }
        var role2 = entity.getComponent<Components.RoleComponent>(Components.RoleComponent.Key).role.getRole();
        var now = global::A.GameTime.getTime(true);
        var lastAttempt = lastGetWorkAttempt.get(role2);
        if (now - lastAttempt < 0.25f) {
            return NodeStatus.a;
        }
        lastGetWorkAttempt.add(role2, now);
        UnitWorkQueue.freeWorker(role2, entity);
        if (UnitWorkQueue.acceptWork(role2, entity)) {
            return NodeStatus.A;
        }
        return NodeStatus.a;
    }
}
}
