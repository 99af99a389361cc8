/*
 * Tests a runner flag by name, returning NodeStatus.A when TreeRunner.HasFlag finds the key and
 * NodeStatus.a otherwise; SetBoolVariable writes the same flags.
 */
using BehaviourTree;
using Events;
using ni.utils.str;
namespace BehaviourNodes
{
    public class BoolVarCheck : Node
    {
        private Str flagName;

        public BoolVarCheck(Str name) : base("IfBoolVar")
        {
            this.flagName = name;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            if (runner.HasFlag(this.flagName))
            {
                return NodeStatus.A;
            }
            return NodeStatus.a;
        }
    }
}
