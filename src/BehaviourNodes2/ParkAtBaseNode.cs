/*
 * Behaviour-tree action that hands the entity to the work queue to park at its base and reports A.
 */
using ni.game.logic.workqueue;
using BehaviourTree;
using Events;

namespace BehaviourNodes2 {
public class ParkAtBaseNode : Node {
    public ParkAtBaseNode() : base("ParkAtBaseNode") { }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        UnitWorkQueue.parkWorkerAtBase(entity);
        return NodeStatus.A;
    }
}
}
