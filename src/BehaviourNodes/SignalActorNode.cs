/*
 * Passes its signal to TreeRunner.Signal, which drops it when no handler is set, and returns
 * NodeStatus.A.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
	public class SignalActorNode : Node
	{
		private string signal;

		public SignalActorNode(string signal) : base("SignalActor")
		{
			this.signal = signal;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			runner.Signal(this.signal);
			return NodeStatus.A;
		}
	}
}
