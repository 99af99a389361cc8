/*
 * Writes its fixed message to the Unity console through Debug.Log on every evaluation and always
 * reports NodeStatus.A.
 */
using BehaviourTree;
using Events;
namespace BehaviourNodes
{
    public class DebugLogNode : Node
    {
        private readonly string message;

        public DebugLogNode(string message) : base("TraceNode")
        {
            this.message = message;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            UnityEngine.Debug.Log(this.message);
            return NodeStatus.A;
        }
    }
}
