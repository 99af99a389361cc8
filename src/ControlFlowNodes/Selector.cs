/*
 * Runs children in order, starting from the index kept in the frame's counter. A child's
 * NodeStatus.A moves on to the next child, NodeStatus.a stops the node with a, and B pauses the
 * node with the child's frame left on the stack. When every child gives A, the node returns A.
 */
using BehaviourTree;
using BehaviourNodes;
using Events;
using System.Collections.Generic;
namespace ControlFlowNodes
{
    public class Selector : CompositeNode
    {
        public Selector(string name) : base(name)
        {
        }

        public Selector(string name, Node[] nodes) : base(name, nodes)
        {
        }

        public Selector(string name, List<Node> nodes) : base(name, nodes)
        {
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame data = runner.GetCurrentFrame();
            
            // The child list and start index are set only on a fresh frame, so resumed evaluations
            // keep their place.
            if (data.children == null) {
                data.children = this.GetChildren();
                data.counter = 0;
            }

            if (status == NodeStatus.a) {
                return NodeStatus.a;
            }

            // On resume, an A from the paused child marks it done, so the loop starts at the next
            // index; for example, counter 1 becomes 2.
            if (status == NodeStatus.A) {
                data.counter++;
            }

            List<Node> children = data.children;
            for (int i = data.counter; i < children.Count; i++) {
                data.counter = i;
                Node task = children[i];

                runner.PushFrame(task);

                NodeStatus result = task.Evaluate(entity, runner, NodeStatus.B);

                if (result == NodeStatus.B) {
                    return NodeStatus.B;
                }
                if (result == NodeStatus.a) {
                    runner.PopFrame(task);
                    return NodeStatus.a;
                } else {
                    runner.PopFrame(task);
                }
            }
            return NodeStatus.A;
        }
    }
}
