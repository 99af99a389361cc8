/*
 * Wraps an optional child and reports NodeStatus.A when there is no child or the child finishes
 * with any status other than B; while the child returns B, this node returns B too.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
    public class AlwaysSucceed : Node
    {
        private Node child;

        public AlwaysSucceed(Node task = null) : base("AlwaysSuccess")
        {
            this.child = task;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            if (this.child != null)
            {
                // The child gets its own ExecutionFrame first, so anything it reads through
                // GetCurrentFrame is its own state.
                runner.PushFrame(this.child);
                status = this.child.Evaluate(entity, runner, NodeStatus.B);
                if (status == NodeStatus.B)
                {
                    return NodeStatus.B;
                }
                // Reached only when the child did not return B, so its frame is released before
                // reporting A.
                runner.PopFrame(this.child);
            }
            return NodeStatus.A;
        }
    }
}
