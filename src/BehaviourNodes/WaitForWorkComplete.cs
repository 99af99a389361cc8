/*
 * Runs the work-completed feature for the entity's role once the worker's blackboard entry under
 * str_workingProcess reads str_stopped, then waits for that feature to finish. It stores
 * actionsRunningKey, finds the feature through the WorkerComponent's ActorWorkFeature, and hands
 * doActions a callback that stores ActionsCompleteKey, which PlayRandomAnimation looks for. It
 * returns NodeStatus.B while the entry holds another value and NodeStatus.A once it is null or
 * ActionsCompleteKey.
 */
using App.Locking;
using BehaviourTree;
using Events;
using Components;
using ni.game.logic;
using ni.game.logic.features;
using ni.utils.str;

namespace BehaviourNodes
{
	public class WaitForWorkComplete : Node
	{
		private static readonly Str actionsRunningKey = Str.create("workerActionsRunning");

		public static readonly Str ActionsCompleteKey = Str.create("workerActionsComplete");

		public WaitForWorkComplete() : base("AfterWork")
		{
		}

		public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B)
		{
			ActionsComponent data = entity.getComponent<ActionsComponent>(ActionsComponent.Key);
			if (data.blackboard.getValue(SystemStrings.str_workingProcess) == SystemStrings.str_stopped)
			{
				data.blackboard.setValue(SystemStrings.str_workingProcess, actionsRunningKey);
				ActorWorkFeature workFeature = entity.getComponent<WorkerComponent>(WorkerComponent.Key).work.myActorWorkFeature;
				Str role = entity.getComponent<RoleComponent>(RoleComponent.Key).role.getRole();
				FeatureBase worker = workFeature.getWorkCompletedWorkerFeature(role);
				if (worker != null)
				{
					worker.doActions(entity, new ActionCallback(delegate ()
					{
						data.blackboard.setValue(SystemStrings.str_workingProcess, ActionsCompleteKey);
					}));
				}
				else
				{
					// When the role has no feature, the entry is marked complete at once so
					// nothing waits on it.
					data.blackboard.setValue(SystemStrings.str_workingProcess, ActionsCompleteKey);
					return NodeStatus.A;
				}
			}

			if (data.blackboard.getValue(SystemStrings.str_workingProcess) == null || data.blackboard.getValue(SystemStrings.str_workingProcess) == ActionsCompleteKey)
			{
				return NodeStatus.A;
			}

			return NodeStatus.B;
		}
	}
}
