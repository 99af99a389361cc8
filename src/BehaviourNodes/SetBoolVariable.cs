/*
 * Sets or clears a runner flag through SetFlag and returns NodeStatus.A; BoolVarCheck reads the
 * flag back.
 */
using BehaviourTree;
using Events;
using ni.utils.str;
namespace BehaviourNodes
{
	public class SetBoolVariable : Node
	{
		private Str key;

		private bool value;

		public SetBoolVariable(Str key, bool value) : base("SetBoolVar")
		{
			this.key = key;
			this.value = value;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			runner.SetFlag(this.key, this.value);
			return NodeStatus.A;
		}
	}
}
