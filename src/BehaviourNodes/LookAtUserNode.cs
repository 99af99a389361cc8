/*
 * Turns the entity's RotationComponent.facingAngle toward TargetOrientation by RotationStep, one
 * step per interval on GameTime. Before the stored endTime passes it returns NodeStatus.B. After
 * that it applies one step, restarts the timer and returns B again. This repeats until
 * NIMathUtils.equal finds the angle at the target, and then NodeStatus.A is returned.
 */
using A;
using App.Locking;
using BehaviourTree;
using Events;
using Components;
using ni.utils.math;
namespace BehaviourNodes
{
	public class LookAtUserNode : Node
	{
		private readonly float interval;

		private const float TargetOrientation = 4.712389f;

		private const float RotationStep = 0.3926991f;

		public LookAtUserNode(int time) : base("LookAtUserNode")
		{
			this.interval = time / 1000f;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			TreeRunner.ExecutionFrame data = runner.GetCurrentFrame();
			if (NIMathUtils.zero(data.endTime))
			{
				data.endTime = GameTime.getTime(true) + this.interval;
			}
			if (data.endTime - GameTime.getTime(true) >= 0f)
			{
				return NodeStatus.B;
			}
			RotationComponent rotation = entity.getComponent<RotationComponent>(RotationComponent.Key);
			float orientation = rotation.facingAngle;
			if (orientation < 0f)
			{
				// Negative angles are raised by 6.2831855 before they are compared with the
				// positive target.
				orientation += 6.2831855f;
			}
			if (NIMathUtils.equal(TargetOrientation, orientation))
			{
				return NodeStatus.A;
			}
			if (TargetOrientation - orientation > 0f)
			{
				orientation += RotationStep;
				if (orientation > TargetOrientation)
				{
					// Clamping stops an overshoot, so the next step lands exactly on the target
					// and passes the equality check.
					orientation = TargetOrientation;
				}
			}
			else
			{
				orientation -= RotationStep;
				if (orientation < TargetOrientation)
				{
					orientation = TargetOrientation;
				}
			}
			rotation.facingAngle = orientation;
			data.endTime = GameTime.getTime(true) + this.interval;
			return NodeStatus.B;
		}
	}
}
