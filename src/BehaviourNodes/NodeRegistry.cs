/*
 * Maps names to nodes for lookup by NodeReference and SetBlackboardTarget.
 */
using BehaviourTree;
using ni.utils.str;
using System.Collections.Generic;
namespace BehaviourNodes
{
	public class NodeRegistry : NodeLibrary
	{
		private Dictionary<Str, Node> nodes = new Dictionary<Str, Node>();

		public void Register(Str name, Node node)
		{
			// Dictionary.Add throws on a duplicate name.
			this.nodes.Add(name, node);
		}

		public Node Find(Str name)
		{
			Node result = null;
			// A missing name leaves result null.
			this.nodes.TryGetValue(name, out result);
			return result;
		}
	}
}
