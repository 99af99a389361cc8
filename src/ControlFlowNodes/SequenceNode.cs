/*
 * Runs children in order from the frame's counter, mirroring Selector. A child's NodeStatus.a
 * moves on, NodeStatus.A stops the node with A, and B pauses it with the child's frame left on the
 * stack. A pass through all children returns a.
 */
using BehaviourTree;
using BehaviourNodes;
using Events;
using System.Collections.Generic;
namespace ControlFlowNodes
{
    public class SequenceNode : CompositeNode
    {
        public SequenceNode(string name) : base(name)
        {
        }

        public SequenceNode(string name, Node[] nodes) : base(name, nodes)
        {
        }

        public SequenceNode(string name, List<Node> nodes) : base(name, nodes)
        {
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame data = runner.GetCurrentFrame();

            if (data.children == null)
            {
                data.children = this.GetChildren();
                data.counter = 0;
            }
            // On resume, the paused child's A ends the node and its a advances past it; with three
            // children and the second paused, an a restarts the loop at index 2.
            if (status == NodeStatus.A)
            {
                return NodeStatus.A;
            }
            if (status == NodeStatus.a)
            {
                data.counter++;
            }

            List<Node> children = data.children;
            for (int i = data.counter; i < children.Count; i++)
            {
                data.counter = i;
                Node task = children[i];

                runner.PushFrame(task);

                NodeStatus result = task.Evaluate(entity, runner, NodeStatus.B);

                if (result == NodeStatus.B)
                {
                    return NodeStatus.B;
                }
                if (result == NodeStatus.A)
                {
                    runner.PopFrame(task);
                    return NodeStatus.A;
                }
                else
                {
                    runner.PopFrame(task);
                }
            }
            return NodeStatus.a;
        }
    }
}
