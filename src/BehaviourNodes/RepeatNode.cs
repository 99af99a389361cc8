/*
 * Runs its child again and again, counting finished runs in the current frame's counter, and
 * returns NodeStatus.A when the count reaches repeatCount. A child that returns B keeps its pushed
 * frame, so RunTree resumes the child and then calls back here with its result.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
    public class RepeatNode : Node
    {
        private Node child;

        private int repeatCount;

        public RepeatNode(Node task, int count) : base("Repeater")
        {
            this.child = task;
            this.repeatCount = count;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame repeaterData = runner.GetCurrentFrame();
            // A status on resume is the pending child finishing, which counts as one run.
            if (status != NodeStatus.B && ++repeaterData.counter == this.repeatCount)
            {
                return NodeStatus.A;
            }
            runner.PushFrame(this.child);
            NodeStatus childStatus = this.child.Evaluate(entity, runner, NodeStatus.B);
            if (this.repeatCount == -1)
            {
                // With -1 a finished child's frame is popped and the node stays pending.
                if (childStatus != NodeStatus.B)
                {
                    runner.PopFrame(this.child);
                }
                return NodeStatus.B;
            }
            if (childStatus != NodeStatus.B)
            {
                // With repeatCount 2 and a child that finishes at once, the first evaluation
                // counts 1 and returns B, and the next counts 2 and returns A.
                repeaterData.counter++;
                runner.PopFrame(this.child);
            }
            if (repeaterData.counter == this.repeatCount)
            {
                return NodeStatus.A;
            }
            return NodeStatus.B;
        }
    }
}
