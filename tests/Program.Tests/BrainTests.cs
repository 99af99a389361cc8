/*
 * Tests units' behaviour trees in two ways. Some tests play level 1 and poll frame by frame with
 * runUntil until a worker or a bird reaches a state. Others build small node trees and tick them
 * through TreeRunner, checking the status returned, the signals collected through the runner's
 * handler and whether a frame is still pending. Timed nodes move on through GameTime.update rather
 * than real frames, and the work nodes are called directly with Evaluate on units made by unit().
 */
using System;
using System.Collections.Generic;
using A;
using BehaviourNodes;
using BehaviourNodes2;
using BehaviourTree;
using Components;
using ControlFlowNodes;
using Events;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
[Collection("Game")]
public class BrainTests {
    /// <summary>
    /// RUN is what a tick returns while a node is still pending.
    /// </summary>
    private const NodeStatus OK = NodeStatus.A, FAIL = NodeStatus.a, RUN = NodeStatus.B;

    public BrainTests() {
        // Game time is enabled for every test, so GameTime.update moves the timed nodes on.
        Boot(1);
        GameTime.setEnabled(true);
    }

    /// <summary>
    /// Checks done before each of up to seconds*60 frames and once more at the end, so 10 s gives
    /// 600 frames; runUntil(() =&gt; false, s) simply runs s*60 frames.
    /// </summary>
    private static bool runUntil(Func<bool> done, float seconds = 10f) {
        for (int i = 0; i < seconds * 60; i++) {
            if (done()) return true;
            Frames(1);
        }
        return done();
    }

    private static Vector2 pos(EditablePart e) {
        return Link(e).getPosition();
    }

    private static EditablePart unit(string role = null) {
        // A unit animated as a worker, with an IdleNode brain; given a role, it also gets a
        // RoleComponent holding that role and a WorkerComponent.
        EditablePart e = EELevelObject.createEntityForAnimator(Str.create("worker"), null, null, SequenceSwitchType.Normal);
        UnitsManager.insertBrain(e, new IdleNode());
        if (role != null) {
            e.getComponent<RoleComponent>(GameContext.Entities.createComponent<RoleComponent>(typeof(RoleComponent))).role = new Role(Str.create(role));
            e.getComponent<WorkerComponent>(GameContext.Entities.createComponent<WorkerComponent>(typeof(WorkerComponent)));
        }
        return e;
    }

    private static TreeRunner runner(Node root, EditablePart e = null, List<string> signals = null) {
        // Each runner gets its own blackboard, and a new unit when none is passed; SignalActorNode
        // names go into signals when a list is given.
        TreeRunner r = new TreeRunner(e ?? unit(), new Blackboard());
        r.SetRootNode(root);
        if (signals != null) r.SetSignalHandler(signals.Add);
        return r;
    }

    /// <summary>
    /// IdleNode succeeds on its own, so negating it gives a node that always fails.
    /// </summary>
    private static Node fail() { return new NegationDecorator(new IdleNode()); }

    private static ActorWorkFeature work(string role, string result) {
        // A work feature for one role, with the given result name and a duration of 0.5 s.
        return (ActorWorkFeature) FeatureBase.create(ActorWorkFeature.NAME,
            JsonSerializer.parse("{\"roles\":[\"" + role + "\"],\"result\":\"" + result + "\",\"duration\":0.5}"));
    }

    [Fact]
    public void ClickedObjectSendsTheWorkerThereAndBackToItsBaseToPark() {
        GameContext.getBoot().playLevel("1");
        EELevelObject level = null;
        Assert.True(runUntil(() => (level = Level) != null));
        // The worker is the entity with a WorkerComponent, and the first entity from
        // getEntities(1) is the one clicked.
        EditablePart worker = level.getEntities(1).Find(e => e.getComponent<WorkerComponent>(WorkerComponent.Key) != null);
        EditablePart tree = level.getEntities(1)[0];
        // The base is at (-3, -0.8); each phase below is waited for up to 10 s.
        Vector2 basePos = new Vector2(-3, -0.8f), treePos = pos(tree);
        Assert.True(runUntil(() => Vector2.Distance(pos(worker), basePos) < 0.01f), "goes to its base first");
        Frames(1);

        View(tree).onLBClick();
        Assert.True(UnitWorkQueue.isThereWork(SystemStrings.str_worker));
        Assert.True(runUntil(() => Vector2.Distance(pos(worker), treePos) < 0.01f), "walks to the work");
        MeshAnimator animator = worker.getComponent<AnimationComponent>(AnimationComponent.Key).getAnimator();
        Assert.True(runUntil(() => animator.getCurrentSequenceName(false).String.StartsWith("play")), "works");
        Assert.True(runUntil(() => Vector2.Distance(pos(worker), treePos) > 0.5f), "leaves after the work");
        // Once the worker leaves the work, its animation is back to idle0.
        Assert.Equal(SystemStrings.str_idle0, animator.getCurrentSequenceName(false));
        Assert.True(runUntil(() => Vector2.Distance(pos(worker), basePos) < 0.01f), "returns to its base");
        Assert.True(runUntil(() => worker.getComponent<WorkerComponent>(WorkerComponent.Key).work == null));
        // Two more seconds of frames show that the worker stays parked and no longer follows a
        // path.
        runUntil(() => false, 2f);
        Assert.True(Vector2.Distance(pos(worker), basePos) < 0.01f, "stays parked with no work");
        Assert.False(worker.getComponent<PathComponent>(PathComponent.Key).isFollowing);

        // A unit at a base spot after the first one is at a base spot too.
        EditablePart secondBase = EELevelObject.createEntityForSpot(1), visitor = unit();
        level.addEntity(0, secondBase);
        Link(secondBase).setPosition(new Vector3(2, -2, 0));
        Link(visitor).setPosition(new Vector3(2, -2, 0));
        Assert.Equal(OK, new IfAtSpotNode(Str.create("base")).Evaluate(visitor, null));

        // Work queued just before the unload must be cleared by it.
        View(tree).onLBClick();
        GameContext.Levels.unloadLevel();
        Assert.False(UnitWorkQueue.isThereWork(SystemStrings.str_worker));
    }

    [Fact]
    public void BirdsCrossTheLevelHideOnArrivalAndAreReused() {
        GameContext.getBoot().playLevel("1");
        Transform holder = null;
        Assert.True(runUntil(() => (holder = Find<Transform>("BirdsHolder")) != null));
        MeshAnimator bird = null;
        Assert.True(runUntil(() => (bird = holder.GetComponentInChildren<MeshAnimator>()) != null));
        Vector3 start = bird.transform.position;
        // An edge means |x| above 14.6 or |y| above 7.6; the bird must both start and end there.
        Assert.True(Mathf.Abs(start.x) > 14.6f || Mathf.Abs(start.y) > 7.6f, "starts at an edge");
        Assert.True(runUntil(() => !bird.isActive()), "hides on arrival");
        Vector3 end = bird.transform.position;
        Assert.True(Mathf.Abs(end.x) > 14.6f || Mathf.Abs(end.y) > 7.6f, "arrives at an edge");
        Assert.True(runUntil(() => bird.isActive()), "flies again");
        // Counting inactive ones, there is a single bird animator, so the bird that flies again is
        // the hidden one.
        Assert.Single(holder.GetComponentsInChildren<MeshAnimator>(true));

        GameContext.Levels.unloadLevel();
        // Five seconds after the unload, the holder is gone and PathFollowSystem has no entities
        // left.
        runUntil(() => false, 5f);
        Assert.Null(Find<Transform>("BirdsHolder"));
        Assert.Equal(0, GameContext.Entities.getSystems().GetSystem<PathFollowSystem>(typeof(PathFollowSystem)).GetEntities().size());
    }

    [Fact]
    public void RunnerResumesPendingFramesOnLaterTicksAndClearsPooledFrames() {
        TreeRunner r = runner(new Selector("s", new Node[] { new CountLimit(2), new IdleNode() }));
        Assert.Equal(RUN, r.Tick());
        Assert.Equal(RUN, r.Tick());
        // The resumed child finishes; the root finishes too, but a new pass waits a tick.
        Assert.Equal(RUN, r.Tick());
        Assert.Null(r.GetCurrentFrame());
        Assert.Equal(RUN, r.Tick());

        // A finished Selector's frame (counter 1) goes back to the pool and is cleared for the next user.
        Assert.Equal(OK, runner(new Selector("s", new Node[] { new IdleNode(), new IdleNode() })).Tick());
        TreeRunner other = runner(new CountLimit(1));
        Assert.Equal(RUN, other.Tick());
        Assert.Equal(RUN, other.Tick());
        Assert.Equal(OK, runner(new IdleNode()).Tick());
    }

    [Fact]
    public void SetBlackboardTargetReplacesTheRootFromTheNextTick() {
        NodeRegistry library = new NodeRegistry();
        Node next = new SignalActorNode("next");
        library.Register(Str.create("next"), next);
        List<string> signals = new List<string>();
        TreeRunner r = runner(new Selector("s", new Node[] { new SetBlackboardTarget(library, Str.create("next")), new CountLimit(5) }), null, signals);
        // The first tick swaps the root and sends no signal; next only runs, and signals, on the
        // following tick.
        Assert.Equal(RUN, r.Tick());
        Assert.Same(next, r.GetRootNode());
        Assert.Empty(signals);
        Assert.Equal(OK, r.Tick());
        Assert.Equal(new[] { "next" }, signals);

        TreeRunner bad = runner(new SetBlackboardTarget(library, Str.create("missing")));
        // An unknown name throws on tick, whereas NodeReference with an unknown name fails.
        Assert.Throws<InvalidOperationException>(() => bad.Tick());
    }

    [Fact]
    public void CompositesAndDecoratorsOnSuccessFailureAndPending() {
        // Selector: every child must succeed; SequenceNode: the first success wins.
        Assert.Equal(OK, runner(new Selector("s", new Node[] { new IdleNode(), new NoOpNode() })).Tick());
        Assert.Equal(FAIL, runner(new Selector("s", new Node[] { fail(), new IdleNode() })).Tick());
        Assert.Equal(FAIL, runner(new SequenceNode("q", new Node[] { fail(), fail() })).Tick());
        List<string> signals = new List<string>();
        Assert.Equal(OK, runner(new SequenceNode("q", new Node[] { fail(), new SignalActorNode("x"), new SignalActorNode("y") }), null, signals).Tick());
        Assert.Equal(new[] { "x" }, signals);
        // The inner Selector waits a tick on CountLimit(1), then fails on its second child, so the
        // SequenceNode goes on to z; signals still holds x from the runner above.
        TreeRunner pending = runner(new SequenceNode("q", new Node[] { new Selector("p", new Node[] { new CountLimit(1), fail() }), new SignalActorNode("z") }), null, signals);
        Assert.Equal(RUN, pending.Tick());
        Assert.Equal(RUN, pending.Tick());
        Assert.Equal(new[] { "x", "z" }, signals);

        // IfThenElse: the branch by the control's result; a pending branch finishes the node once.
        signals.Clear();
        Assert.Equal(OK, runner(new IfThenElse(new IdleNode(), new SignalActorNode("then"), new SignalActorNode("else")), null, signals).Tick());
        Assert.Equal(OK, runner(new IfThenElse(fail(), new SignalActorNode("then"), new SignalActorNode("else")), null, signals).Tick());
        // The first two entries come from the two runners above; four ticks of this one add then
        // once.
        TreeRunner branch = runner(new IfThenElse(new CountLimit(1), new Selector("t", new Node[] { new SignalActorNode("then"), new CountLimit(1) }), new IdleNode()), null, signals);
        for (int i = 0; i < 4; i++) branch.Tick();
        Assert.Equal(new[] { "then", "else", "then" }, signals);

        // Decorators.
        Assert.Equal(OK, runner(new NegationDecorator(fail())).Tick());
        // These decorators pass a pending child's RUN through unchanged.
        Assert.Equal(RUN, runner(new NegationDecorator(new CountLimit(1))).Tick());
        Assert.Equal(OK, runner(new AlwaysSucceed(fail())).Tick());
        Assert.Equal(RUN, runner(new AlwaysSucceed(new CountLimit(1))).Tick());
        signals.Clear();
        TreeRunner repeat = runner(new RepeatNode(new SignalActorNode("r"), 2), null, signals);
        // With a count of 2, each tick runs the child once and still returns RUN.
        Assert.Equal(RUN, repeat.Tick());
        Assert.Equal(RUN, repeat.Tick());
        Assert.Equal(new[] { "r", "r" }, signals);
        // -1 runs the child once a tick without end; a pending child's finish counts as a run.
        signals.Clear();
        TreeRunner forever = runner(new RepeatNode(new SignalActorNode("r"), -1), null, signals);
        for (int i = 0; i < 3; i++) Assert.Equal(RUN, forever.Tick());
        Assert.Equal(new[] { "r", "r", "r" }, signals);
        TreeRunner pendingRepeat = runner(new RepeatNode(new CountLimit(1), 2));
        for (int i = 0; i < 3; i++) pendingRepeat.Tick();
        // Three ticks are enough for both runs of the pending child, so no frame is left.
        Assert.Null(pendingRepeat.GetCurrentFrame());
        NodeRegistry library = new NodeRegistry();
        library.Register(Str.create("f"), fail());
        // f resolves to the failing node, so its negation succeeds; an unknown name fails, and
        // registering f a second time throws.
        Assert.Equal(OK, runner(new NegationDecorator(new NodeReference(library, Str.create("f")))).Tick());
        Assert.Equal(FAIL, runner(new NodeReference(library, Str.create("none"))).Tick());
        Assert.Throws<ArgumentException>(() => library.Register(Str.create("f"), new IdleNode()));
    }

    [Fact]
    public void TimedNodesWaitForGameTime() {
        TreeRunner delay = runner(new FixedDelay(500));
        // Still pending after 0.4 s and done after 0.6 s in total; with a child IdleNode, the very
        // first tick returns OK.
        Assert.Equal(RUN, delay.Tick());
        GameTime.update(0.4f);
        Assert.Equal(RUN, delay.Tick());
        GameTime.update(0.2f);
        Assert.Equal(RUN, delay.Tick()); // finished on resume
        Assert.Equal(OK, runner(new FixedDelay(500, new IdleNode())).Tick());

        TreeRunner random = runner(new RandomDelay(1000, 200, fail()));
        // Pending at 0.7 s, done by 1.3 s.
        Assert.Equal(RUN, random.Tick());
        GameTime.update(0.7f);
        random.Tick();
        Assert.NotNull(random.GetCurrentFrame());
        GameTime.update(0.6f);
        random.Tick();
        Assert.Null(random.GetCurrentFrame());

        // Done once 0.3 s have passed.
        TreeRunner tween = runner(new WaitForTween(250, new TweenCurve()));
        Assert.Equal(RUN, tween.Tick());
        GameTime.update(0.3f);
        tween.Tick();
        Assert.Null(tween.GetCurrentFrame());

        EditablePart e = unit();
        RotationComponent rotation = e.getComponent<RotationComponent>(RotationComponent.Key);
        // The unit starts 0.5 short of 4.712389. The first tick doesn't turn it, and each 0.15 s
        // then turns it by 0.3926991. The second step stops at 4.712389 instead of overshooting,
        // since only 0.107 was left.
        rotation.facingAngle = 4.712389f - 0.5f;
        TreeRunner look = runner(new LookAtUserNode(100), e);
        look.Tick();
        Assert.Equal(4.712389f - 0.5f, rotation.facingAngle);
        GameTime.update(0.15f);
        look.Tick();
        Assert.Equal(4.712389f - 0.5f + 0.3926991f, rotation.facingAngle, 4);
        GameTime.update(0.15f);
        look.Tick();
        Assert.Equal(4.712389f, rotation.facingAngle, 4);
        GameTime.update(0.15f);
        look.Tick();
        Assert.Null(look.GetCurrentFrame());
    }

    [Fact]
    public void WorkNodesThrottlePerRoleAndFollowTheWorkState() {
        // Fresh role names keep this queue and the per-role throttle apart from other tests.
        string role = "digger" + Guid.NewGuid().ToString("N"), otherRole = "other" + Guid.NewGuid().ToString("N");
        EditablePart w1 = unit(role), w2 = unit(role), other = unit(otherRole);
        GameTime.update(0.3f);
        WorkerComponent worker = w1.getComponent<WorkerComponent>(WorkerComponent.Key);
        TreeRunner r1 = runner(new IdleNode(), w1), r2 = runner(new IdleNode(), w2);
        Assert.Equal(FAIL, new IfThereIsWorkNode().Evaluate(w1, r1));
        // Before anything is queued, no unit finds work, and a unit without a role doesn't either.
        Assert.Equal(FAIL, new IfThereIsWorkNode().Evaluate(unit(), r1));

        ActorWorkFeature feature = work(role, "bagResult");
        EditablePart target = unit();
        Link(target).setPosition(new Vector3(4, 2, 0));
        // The same target is queued twice for the role.
        feature.queueWork(target);
        feature.queueWork(target);
        Assert.Equal(OK, new IfThereIsWorkNode().Evaluate(w1, r1));
        Assert.Equal(FAIL, new IfThereIsWorkNode().Evaluate(other, r1));

        // GetWork gives w1 the feature, starts a path whose first point is the target (4, 2) and
        // sets workingProcess to stopped.
        Assert.Equal(OK, new GetWorkNode().Evaluate(w1, r1));
        Assert.Equal(feature, worker.work.myActorWorkFeature);
        PathComponent path = w1.getComponent<PathComponent>(PathComponent.Key);
        Assert.True(path.isFollowing);
        Assert.Equal(new Vector3(4, 2, 0), path.points[0]);
        Assert.Equal(SystemStrings.str_stopped, w1.getComponent<ActionsComponent>(ActionsComponent.Key).blackboard.getValue(SystemStrings.str_workingProcess));
        // Another worker of the role waits out the throttle; the holder of bag work asks for none.
        Assert.Equal(FAIL, new GetWorkNode().Evaluate(w2, r2));
        work(otherRole, "x").queueWork(target);
        // A worker of another role still gets its own work right away.
        Assert.Equal(OK, new GetWorkNode().Evaluate(other, r2));
        GameTime.update(0.3f);
        Assert.Equal(FAIL, new GetWorkNode().Evaluate(w1, r1));
        Assert.Equal(OK, new IsWorkResultNode(SystemStrings.str_bagResult).Evaluate(w1, r1));
        Assert.Equal(FAIL, new IsWorkResultNode(SystemStrings.str_red).Evaluate(w1, r1));
        Assert.Equal(FAIL, new IfWorkCancelledNode().Evaluate(w1, r1));
        // After a cancel, GetWork takes the second queued item, clears the flag and empties the
        // role's queue.
        worker.isCancelled = true;
        Assert.Equal(OK, new IfWorkCancelledNode().Evaluate(w1, r1));
        Assert.Equal(OK, new GetWorkNode().Evaluate(w1, r1));
        Assert.False(worker.isCancelled);
        Assert.False(UnitWorkQueue.isThereWork(Str.create(role)));

        // Work is waited for over the feature's duration, then parked at the base.
        ActionsComponent actions = w1.getComponent<ActionsComponent>(ActionsComponent.Key);
        // Pending at first; the blackboard is polled for up to 1 s, longer than the 0.5 s
        // duration.
        Assert.Equal(RUN, new WaitForWorkComplete().Evaluate(w1, r1));
        runUntil(() => actions.blackboard.getValue(SystemStrings.str_workingProcess) == WaitForWorkComplete.ActionsCompleteKey, 1f);
        Assert.Equal(OK, new WaitForWorkComplete().Evaluate(w1, r1));
        // Parking clears the work and stops the path, so the result check fails afterwards.
        new ParkAtBaseNode().Evaluate(w1, r1);
        Assert.Null(worker.work);
        Assert.False(path.isFollowing);
        Assert.Equal(FAIL, new IsWorkResultNode(SystemStrings.str_bagResult).Evaluate(w1, r1));
        // RoleCheck matches the unit's own role, not the general worker name.
        Assert.Equal(OK, new RoleCheck(Str.create(role)).Evaluate(w1, r1));
        Assert.Equal(FAIL, new RoleCheck(SystemStrings.str_worker).Evaluate(w1, r1));
    }
}
}
