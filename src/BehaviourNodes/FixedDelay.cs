/*
 * Waits a fixed number of milliseconds, converted to seconds and measured on GameTime, returning
 * NodeStatus.B until the deadline in the current frame passes and NodeStatus.A after that. An
 * optional check node runs first each time and ends the wait early when it reports A.
 */
using A;
using BehaviourTree;
using Events;
using Components;
namespace BehaviourNodes
{
    public class FixedDelay : Node
    {
        private float delay;

        private Node checkNode;

        public FixedDelay(int time, Node checkTask = null) : base("Delay")
        {
            this.delay = time / 1000f;
            this.checkNode = checkTask;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            if (checkNode != null && checkNode.Evaluate(entity, runner, status) == NodeStatus.A)
            {
                return NodeStatus.A;
            }
            TreeRunner.ExecutionFrame frame = runner.GetCurrentFrame();
            // A zero endTime marks a fresh frame, because ExecutionFrame.Reset sets it to 0.
            if (frame.endTime == 0f)
            {
                frame.endTime = GameTime.getTime(true) + this.delay;
            }
            if (GameTime.getTime(true) < frame.endTime)
            {
                return NodeStatus.B;
            }
            return NodeStatus.A;
        }
    }
}
