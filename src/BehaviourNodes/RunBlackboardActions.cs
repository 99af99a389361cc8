/*
 * Reads a callback from the ActionsComponent blackboard under the configured key and invokes it at
 * once. It returns NodeStatus.A whether or not a component or callback was found.
 */
using App.Locking;
using BehaviourTree;
using Events;
using Components;
using ni.utils.str;
namespace BehaviourNodes
{
    public class RunBlackboardActions : Node
    {
        private Str actionsKey;

        public RunBlackboardActions(Str name) : base("DoActionsFromBlackboard")
        {
            this.actionsKey = name;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            ActionsComponent actions = entity.getComponent<ActionsComponent>(ActionsComponent.Key);
            if (actions != null)
            {
                // The cast requires the stored value to be an ActionCallback; a null value passes
                // the cast and is skipped below.
                ActionCallback action = (ActionCallback)actions.blackboard.getValue(this.actionsKey);
                if (action != null)
                {
                    action();
                }
            }
            return NodeStatus.A;
        }
    }
}
