using App.Locking;

namespace ni.game.based {
/// <summary>
/// Handle of a job scheduled on A.JobRunner.
/// </summary>
public class RunnerJob {
    public readonly string name;
    public readonly ActionCallback callback;
    /// <summary>Seconds between runs.</summary>
    public readonly float delay;
    public float dueTime;
    /// <summary>Runs still to come after the next one.</summary>
    public int repeatLeft;
    public bool cancelled;

    public RunnerJob(string name, ActionCallback callback, float delay, float dueTime, int repeatLeft) {
        this.name = name;
        this.callback = callback;
        this.delay = delay;
        this.dueTime = dueTime;
        this.repeatLeft = repeatLeft;
    }
}
}
