using System.Collections.Generic;
using App.Locking;
using ni.game.based;

namespace A {
/// <summary>
/// Runs callbacks after a delay, on real time (GameTime.getTime(false)), so editor jobs run while game
/// time is stopped. A job added during update runs on a later update.
/// </summary>
public class JobRunner {
    private readonly List<RunnerJob> myJobs = new List<RunnerJob>();

    /// <summary>repeat with repeatCount n runs the job n times in all, every delay.</summary>
    public RunnerJob invokeLater(float delayMs, ActionCallback cb, string name, bool repeat, int repeatCount) {
        float delay = delayMs / 1000f;
        var job = new RunnerJob(name, cb, delay, GameTime.getTime(false) + delay, repeat ? repeatCount - 1 : 0);
        myJobs.Add(job);
        return job;
    }

    public void destroyJob(RunnerJob job) {
        if (job == null) return;
        job.cancelled = true;
        myJobs.Remove(job);
    }

    /// <summary>Called by the boot each frame.</summary>
    public void update() {
        float now = GameTime.getTime(false);
        foreach (var job in myJobs.ToArray()) {
            if (job.cancelled || job.dueTime > now) continue;
            if (job.repeatLeft > 0) {
                job.repeatLeft--;
                job.dueTime += job.delay;
            } else {
                myJobs.Remove(job);
            }
            job.callback();
        }
    }
}
}
