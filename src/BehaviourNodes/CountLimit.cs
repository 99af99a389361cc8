/*
 * Uses the counter in the current frame to return NodeStatus.B for the first limit evaluations and
 * NodeStatus.A after that; with limit 2, the first two calls give B and the third gives A.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
    public class CountLimit : Node
    {
        private int limit;

        public CountLimit(int count) : base("Counter")
        {
            this.limit = count;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame counterData = runner.GetCurrentFrame();
            if (counterData.counter < this.limit)
            {
                counterData.counter++;
                return NodeStatus.B;
            }
            return NodeStatus.A;
        }
    }
}
