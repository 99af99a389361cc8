/*
 * Behaviour-tree action that sends the entity to its worker base through the units manager and
 * reports A. It passes the base entity and the base's myDot value, converted with Str.create.
 */
using BehaviourTree;
using ni.game.units;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class ReturnToBaseNode : Node {
    public ReturnToBaseNode() : base("ReturnToBaseNode") { }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var workProcessor = entity.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        // Without a WorkerComponent or workerBase nothing is sent, but the node still returns A.
        if (workProcessor != null && workProcessor.workerBase != null) {
            UnitsManager.sendCharacterToBase(entity, workProcessor.workerBase.myWorkerBaseEntity, ni.utils.str.Str.create(workProcessor.workerBase.myDot));
        }
        return NodeStatus.A;
    }
}
}
