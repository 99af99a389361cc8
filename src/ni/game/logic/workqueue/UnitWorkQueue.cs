using System.Collections.Generic;
using Components;
using Events;
using ni.game.units;
using ni.utils.str;
namespace ni.game.logic.workqueue
{
    /// <summary>
    /// Work waiting for a worker, one queue per role, handed out first come first served.
    /// </summary>
    public static class UnitWorkQueue
    {
        private static readonly Dictionary<Str, List<Work>> myQueues = new Dictionary<Str, List<Work>>();

        public static void addWork(Work work)
        {
            List<Work> queue;
            if (!myQueues.TryGetValue(work.myRole, out queue))
            {
                queue = new List<Work>();
                myQueues.Add(work.myRole, queue);
            }
            queue.Add(work);
        }

        public static void clear()
        {
            myQueues.Clear();
        }

        public static bool isThereWork(Str role)
        {
            List<Work> queue;
            return myQueues.TryGetValue(role, out queue) && queue.Count > 0;
        }

        public static void freeWorker(Str role, EditablePart worker)
        {
            WorkerComponent w = worker.getComponent<WorkerComponent>(WorkerComponent.Key);
            w.work = null;
            w.isCancelled = false;
        }

        /// <summary>
        /// Gives the next work of the role to the worker, marks its work as not started and sends
        /// it to the work's spot.
        /// </summary>
        public static bool acceptWork(Str role, EditablePart worker)
        {
            if (!isThereWork(role))
            {
                return false;
            }
            List<Work> queue = myQueues[role];
            Work work = queue[0];
            queue.RemoveAt(0);
            worker.getComponent<WorkerComponent>(WorkerComponent.Key).work = work;
            worker.getComponent<ActionsComponent>(ActionsComponent.Key).blackboard.setValue(SystemStrings.str_workingProcess, SystemStrings.str_stopped);
            UnitsManager.moveCharacterTo(worker, work.mySpot);
            return true;
        }

        /// <summary>
        /// The worker is back at its base: it holds no work and stands still.
        /// </summary>
        public static void parkWorkerAtBase(EditablePart worker)
        {
            worker.getComponent<WorkerComponent>(WorkerComponent.Key).work = null;
            worker.getComponent<PathComponent>(PathComponent.Key).isFollowing = false;
            worker.getComponent<ActionsComponent>(ActionsComponent.Key).blackboard.setValue(SystemStrings.str_workingProcess, null);
        }
    }
}
