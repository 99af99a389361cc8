/*
 * Looks up a node by name in the NodeLibrary on every evaluation and runs it inside the current
 * frame; when the name is not registered it returns NodeStatus.a.
 */
using BehaviourTree;
using Events;
using ni.utils.str;
namespace BehaviourNodes
{
	public class NodeReference : Node
	{
		private NodeLibrary library;

		private Str nodeName;

		public NodeReference(NodeLibrary library, Str name) : base("LookupNode")
		{
			this.library = library;
			this.nodeName = name;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			Node entryTask = this.library.Find(this.nodeName);
			if (entryTask != null)
			{
				return entryTask.Evaluate(entity, runner, NodeStatus.B);
			}
			return NodeStatus.a;
		}
	}
}
