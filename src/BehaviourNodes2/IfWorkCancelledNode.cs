using ni.game.logic.workqueue;
using BehaviourTree;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class IfWorkCancelledNode : Node {
    public IfWorkCancelledNode() : base("IfWorkCancelled") { }

    public override NodeStatus Evaluate(EditablePart k, TreeRunner p, NodeStatus q = NodeStatus.B) {
        var w = k.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        // Returns A whenever isCancelled is set on the WorkerComponent, and a otherwise.
        if (w.isCancelled) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
