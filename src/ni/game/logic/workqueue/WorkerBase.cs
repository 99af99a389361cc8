using Events;
namespace ni.game.logic.workqueue
{
    /// <summary>
    /// Where a worker goes back to: a level entity and the name of its dot.
    /// </summary>
    public class WorkerBase
    {
        public EditablePart myWorkerBaseEntity;

        public string myDot;
    }
}
