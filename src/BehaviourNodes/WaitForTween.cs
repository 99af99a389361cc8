/*
 * Waits the given number of milliseconds on GameTime, returning NodeStatus.B until the frame's
 * endTime has passed and NodeStatus.A after that.
 */
using App.Locking;
using BehaviourTree;
using Events;
using ni.utils.str;
using A;
namespace BehaviourNodes
{
    public class WaitForTween : Node
    {
        private readonly float duration;

        public WaitForTween(int time, TweenCurve tween) : base("TweenNode")
        {
            duration = time / 1000f;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame data = runner.GetCurrentFrame();
            if (data.endTime == 0f)
            {
                data.endTime = GameTime.getTime(true) + this.duration;
            }

            // Unlike FixedDelay, the wait still holds when the time left is exactly 0.
            if (data.endTime - GameTime.getTime(true) >= 0f)
            {
                return NodeStatus.B;
            }
            return NodeStatus.A;
        }
    }
}
