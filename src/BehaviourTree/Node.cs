/*
 * Base for behaviour nodes: a name plus Evaluate, which receives the entity, the runner and a
 * resume status.
 */
using Events;
namespace BehaviourTree
{
	public abstract class Node
	{
		private readonly string name;

		protected Node(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return this.name;
		}

		public abstract NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B);
	}
}
