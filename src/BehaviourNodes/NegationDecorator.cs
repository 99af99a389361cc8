/*
 * Evaluates the child without pushing a frame, so the child shares this node's frame, and swaps
 * NodeStatus.A and NodeStatus.a; any other status passes through.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
	public class NegationDecorator : Node
	{
		private Node child;

		public NegationDecorator(Node successTask) : base("NegationDecorator")
		{
			this.child = successTask;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			NodeStatus childStatus = this.child.Evaluate(entity, runner, NodeStatus.B);
			if (childStatus == NodeStatus.A)
			{
				return NodeStatus.a;
			}
			if (childStatus == NodeStatus.a)
			{
				return NodeStatus.A;
			}
			return childStatus;
		}
	}
}
