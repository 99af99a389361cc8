/*
 * Evaluates a control node, then the success node if control returned NodeStatus.A or the failure
 * node otherwise, and finishes with NodeStatus.A. The frame's activeChild records the stage: null
 * before control runs, controlNode while control is paused, then the chosen branch. A child that
 * returns B keeps its frame and makes this node return B. When RunTree later calls back with that
 * child's status, the status either picks a branch (for control) or ends the node.
 */
using BehaviourTree;
using BehaviourNodes;
using Events;
namespace ControlFlowNodes
{
    public class IfThenElse : CompositeNode
    {
        private Node controlNode;

        private Node successNode;

        private Node failureNode;

        public IfThenElse(Node controlTask, Node successTask, Node failureTask, Node checkTask = null) : base("IfThenElse")
        {
            this.controlNode = controlTask;
            this.successNode = successTask;
            this.failureNode = failureTask;
        }

        public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
        {
            TreeRunner.ExecutionFrame controlData = runner.GetCurrentFrame();
            // A non-B status while a branch is active is that branch finishing, so the node ends
            // with A; for example, a success node returning a still ends with A.
            if (status != NodeStatus.B && controlData.activeChild != this.controlNode)
            {
                return NodeStatus.A;
            }
            if (controlData.activeChild == null)
            {
                runner.PushFrame(this.controlNode);
                status = this.controlNode.Evaluate(entity, runner, NodeStatus.B);
                // Recorded after the control node's first evaluation, so a later resume with its
                // status takes the branch path below.
                controlData.activeChild = this.controlNode;

                if (status == NodeStatus.B)
                {
                    return NodeStatus.B;
                }
                runner.PopFrame(this.controlNode);
            }
            // Reached when control has finished, either now or on resume; in both cases status
            // holds control's result.
            if (controlData.activeChild != null)
            {
                // Marks the branch active, so its result on resume finishes the node.
                controlData.activeChild = status == NodeStatus.A ? this.successNode : this.failureNode;
                if (status == NodeStatus.A)
                {
                    runner.PushFrame(this.successNode);
                    status = this.successNode.Evaluate(entity, runner, NodeStatus.B);
                    if (status == NodeStatus.B)
                    {
                        return NodeStatus.B;
                    }
                    runner.PopFrame(this.successNode);
                }
                else
                {
                    runner.PushFrame(this.failureNode);
                    status = this.failureNode.Evaluate(entity, runner, NodeStatus.B);
                    if (status == NodeStatus.B)
                    {
                        return NodeStatus.B;
                    }
                    runner.PopFrame(this.failureNode);
                }
            }
            return NodeStatus.A;
        }
    }
}
