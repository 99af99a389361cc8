/*
 * Replaces the runner's root with a node looked up by name; Guard.NullLocalVariable reports a
 * missing name. SetRootNode also halts the current run, so the tree restarts from the new root on
 * a later tick.
 */
using BehaviourTree;
using Events;
using ni.utils.debug;
using ni.utils.str;
namespace BehaviourNodes
{
	public class SetBlackboardTarget : Node
	{
		private NodeLibrary library;

		private Str entryName;

		public SetBlackboardTarget(NodeLibrary library, Str entry) : base("SetB3")
		{
			this.library = library;
			this.entryName = entry;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			Node entryTask = this.library.Find(this.entryName);
			Guard.NullLocalVariable(entryTask, "Cannot find B3: " + this.entryName);
			runner.SetRootNode(entryTask);
			return NodeStatus.A;
		}
	}
}
