/*
 * Base for nodes that own an ordered child list, which Selector and SequenceNode store in their
 * ExecutionFrame on first evaluation.
 */
using BehaviourTree;
using Events;
using System.Collections.Generic;
namespace BehaviourNodes
{
    public abstract class CompositeNode : Node
    {
        private readonly List<Node> children;

        protected CompositeNode(string name) : base(name)
        {
            this.children = new List<Node>();
        }

        protected CompositeNode(string name, Node[] nodes) : base(name)
        {
            // The array's entries are copied into a new list.
            this.children = new List<Node>(nodes);
        }

        protected CompositeNode(string name, List<Node> nodes) : base(name)
        {
            // The caller's list object itself is kept, so AddChild, RemoveChild and the caller all
            // change the same list.
            this.children = nodes;
        }

        protected List<Node> GetChildren()
        {
            return this.children;
        }

        public void AddChild(Node node)
        {
            this.children.Add(node);
        }

        public void RemoveChild(Node node)
        {
            // List.Remove drops only the first matching entry and does nothing when there is no
            // match.
            this.children.Remove(node);
        }
    }
}
