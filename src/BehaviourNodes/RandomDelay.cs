/*
 * Waits a random time on GameTime, returning NodeStatus.B until the frame's endTime passes and
 * NodeStatus.A after that. An optional check node that returns A ends the wait at once.
 */
using A;
using BehaviourTree;
using Events;
using ni.utils.math;
namespace BehaviourNodes
{
	public class RandomDelay : Node
	{
		private int delay;

		private int deviation;

		private Node checkNode;

		/// <summary>
		/// The delay is drawn between delay - deviation and delay + deviation milliseconds;
		/// 1000 and 200 give 0.8 to 1.2 seconds.
		/// </summary>
		public RandomDelay(int delay, int deviation, Node checkTask = null) : base("Delay")
		{
			this.delay = delay;
			this.deviation = deviation;
			this.checkNode = checkTask;
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			if (checkNode != null && checkNode.Evaluate(entity, runner, status) == NodeStatus.A)
			{
				return NodeStatus.A;
			}
			TreeRunner.ExecutionFrame data = runner.GetCurrentFrame();
			// The random draw happens only while endTime is 0, so each frame keeps one duration
			// across ticks.
			if (data.endTime == 0f)
			{
				// With delay 1000 and deviation 200, the bounds passed are 800 and 1200, then
				// divided by 1000 to give seconds.
				float time = NIMathUtils.randomNormal(delay - deviation, delay + deviation) / 1000f;
				data.endTime = GameTime.getTime(true) + time;
			}
			if (GameTime.getTime(true) < data.endTime)
			{
				return NodeStatus.B;
			}
			return NodeStatus.A;
		}
	}
}
