/*
 * Plays one randomly chosen animation sequence after WaitForWorkComplete has marked the worker's
 * actions done. Progress is tracked in the ActionsComponent blackboard under
 * SystemStrings.str_workingProcess. When that entry is ActionsCompleteKey, the node stores
 * animationRunningKey, asks SequenceComponent to switch to a random entry of sequences, and hooks
 * the animation end so it stores animationCompleteKey. The node returns NodeStatus.B while the
 * entry holds any other value, and NodeStatus.A once it is null or animationCompleteKey.
 */
using LevelLayers;
using App.Locking;
using Components;
using BehaviourTree;
using Events;
using ni.animation.mesh;
using ni.game.logic;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine.Assertions;
namespace BehaviourNodes
{
	public class PlayRandomAnimation : Node
	{
		private static readonly Str animationRunningKey = Str.create("workerAnimationRunning");

		private static readonly Str animationCompleteKey = Str.create("workerAnimationComplete ");

		private readonly Str[] sequences;

		public PlayRandomAnimation(Str[] sequence) : base("SetAnimation")
		{
			this.sequences = sequence;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			ActionsComponent data = entity.getComponent<ActionsComponent>(ActionsComponent.Key);
			if (data.blackboard.getValue(SystemStrings.str_workingProcess) == WaitForWorkComplete.ActionsCompleteKey)
			{
				// The key is overwritten first, so later evaluations skip this block and only poll
				// the entry.
				data.blackboard.setValue(SystemStrings.str_workingProcess, animationRunningKey);
				AnimationComponent meshComponent = entity.getComponent<AnimationComponent>(AnimationComponent.Key);
				SequenceComponent sequenceComponent = entity.getComponent<SequenceComponent>(SequenceComponent.Key);
				sequenceComponent.switchSequence(new ActionCallback(delegate ()
				{
					// The random index is drawn only when the switch callback runs, not when the
					// node is evaluated.
					int index = NIMathUtils.randomNormal(0, this.sequences.Length);
					EntityUtils.setCamera(entity, 6);
					meshComponent.getAnimator().setSequence(this.sequences[index], SequenceSwitchType.Normal);
					sequenceComponent.endSwitch();
				}), SequenceSwitchType.Normal);
				meshComponent.getAnimator().setEndAnimationHook(new ActionCallback(delegate ()
				{
					data.blackboard.setValue(SystemStrings.str_workingProcess, animationCompleteKey);
				}));
			}

			if (data.blackboard.getValue(SystemStrings.str_workingProcess) == null || data.blackboard.getValue(SystemStrings.str_workingProcess) == animationCompleteKey)
			{
				return NodeStatus.A;
			}
			return NodeStatus.B;
		}
	}
}
