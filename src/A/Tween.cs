using System;
using App.Locking;

namespace A {
/// <summary>
/// Drives a value from 0 to 1 over its duration on real time (GameTime.getTime(false)) once TweenRunner
/// runs it; repeats start again from 0. destroy stops it without calling the completion callback.
/// </summary>
public class Tween {
    private readonly float myDuration;
    private readonly Action<float> myApply;
    private int myRepeatsLeft;
    private float myStartTime;
    private bool myFinished;
    private ActionCallback myOnComplete;

    public Tween(float duration, Action<float> apply, int repeats = 0) {
        myDuration = duration;
        myApply = apply;
        myRepeatsLeft = repeats;
    }

    public void setOnComplete(ActionCallback cb) {
        myOnComplete = cb;
    }

    public bool isFinished() {
        return myFinished;
    }

    public void destroy() {
        myFinished = true;
    }

    /// <summary>Called by TweenRunner.run.</summary>
    public void start() {
        myStartTime = GameTime.getTime(false);
        myApply(0f);
    }

    /// <summary>Called by TweenRunner each frame.</summary>
    public void update() {
        if (myFinished) return;
        float elapsed = GameTime.getTime(false) - myStartTime;
        while (elapsed >= myDuration && myRepeatsLeft > 0) {
            myRepeatsLeft--;
            myStartTime += myDuration;
            elapsed -= myDuration;
            if (myDuration <= 0f) break;
        }
        if (elapsed < myDuration) {
            myApply(elapsed / myDuration);
            return;
        }
        myApply(1f);
        myFinished = true;
        if (myOnComplete != null) myOnComplete();
    }
}
}
