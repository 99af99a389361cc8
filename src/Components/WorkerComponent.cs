using LevelLayers;
using ni.game.logic.workqueue;

namespace Components {
/// <summary>
/// A worker's current work, its base (workerBase) and whether the work was cancelled (isCancelled).
/// </summary>
public class WorkerComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(WorkerComponent));
    public Work work;
    public WorkerBase workerBase;
    public bool isCancelled;
}
}
