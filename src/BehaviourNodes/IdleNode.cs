/*
 * Does nothing and reports NodeStatus.A on every evaluation.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
	public class IdleNode : Node
	{
		public IdleNode() : base("IdleNode")
		{
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			return NodeStatus.A;
		}
	}
}
