using ni.game.logic.workqueue;
using BehaviourTree;
using ni.utils.str;
using Events;

namespace BehaviourNodes2 {
public class IfWorkCancelledNode : Node {
    public IfWorkCancelledNode() : base("IfWorkCancelled") { }

    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var worker = entity.getComponent<Components.WorkerComponent>(Components.WorkerComponent.Key);
        // Returns A whenever isCancelled is set on the WorkerComponent, and a otherwise.
        if (worker.isCancelled) return NodeStatus.A;
        return NodeStatus.a;
    }
}
}
