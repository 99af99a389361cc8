using BehaviourTree;
using ni.game.units;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class ReturnToBaseNode : Node {
    public ReturnToBaseNode() : base("ReturnToBaseNode") { }

    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var workProcessor = k.getComponent<Components.WorkerComponent>(Components.WorkerComponent.ccl);
        // Without a WorkerComponent or ccn nothing is sent, but the node still returns A.
        if (workProcessor != null && workProcessor.ccn != null) {
            // A new Str is created from myDot on every call.
            UnitsManager.sendCharacterToBase(k, workProcessor.ccn.myWorkerBaseEntity, ni.utils.str.Str.create(workProcessor.ccn.myDot));
        }
        return NodeStatus.A;
    }
}
}
