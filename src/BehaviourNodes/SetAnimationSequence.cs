/*
 * Switches the entity's animator to a sequence and always returns NodeStatus.A. The sequence is
 * either the configured Str or, when useBlackboard is set, the string the runner holds under that
 * key. It falls back to the animator's default sequence when the configured Str is null or the
 * runner has no string for it.
 */
using Components;
using BehaviourTree;
using Events;
using ni.animation.mesh;
using ni.game.logic;
using ni.utils.str;
namespace BehaviourNodes
{
	public class SetAnimationSequence : Node
	{
		private Str sequence;

		private bool useBlackboard;

		public SetAnimationSequence(Str sequence, bool useBlackboard = false) : base("SetAnimation")
		{
			this.sequence = sequence;
			this.useBlackboard = useBlackboard;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			AnimationComponent animation = entity.getComponent<AnimationComponent>(AnimationComponent.Key);
			if (this.sequence != null)
			{
				if (this.useBlackboard)
				{
					// The configured Str is used here as a key into the runner's string store, not
					// as a sequence name.
					string seq = runner.GetString(this.sequence);
					if (seq != null)
					{
						animation.getAnimator().setSequence(Str.create(seq), SequenceSwitchType.Normal);
						return NodeStatus.A;
					}
				}
				else
				{
					animation.getAnimator().setSequence(this.sequence, SequenceSwitchType.Normal);
					return NodeStatus.A;
				}
			}
			animation.getAnimator().setSequence(animation.getAnimator().getDefaultSequence(), SequenceSwitchType.Normal);
			return NodeStatus.A;
		}
	}
}
