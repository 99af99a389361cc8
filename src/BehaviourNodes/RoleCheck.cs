/*
 * Compares the role from the entity's RoleComponent with the configured Str, returning
 * NodeStatus.A on a match and NodeStatus.a otherwise.
 */
using BehaviourTree;
using Components;
using Events;
using ni.game.logic;
using ni.utils.str;
namespace BehaviourNodes
{
    public class RoleCheck : Node
    {
        private Str role;

        public RoleCheck(Str role) : base("CheckRole")
        {
            this.role = role;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            // The component is used without a null check, so any entity that reaches this node
            // must have a RoleComponent.
            RoleComponent actor = entity.getComponent<RoleComponent>(RoleComponent.Key);
            if (actor.role.getRole() == this.role)
            {
                return NodeStatus.A;
            }
            return NodeStatus.a;
        }
    }
}
