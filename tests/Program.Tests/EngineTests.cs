/*
 * Boots a fresh scene, then exercises the entity engine through the factory and the player loop.
 * Each test builds entities from factory-made components. It then runs frames of 1/60 s and checks
 * what the systems did to components, views and counters. C, Add and Family wrap the factory
 * calls. Walker assembles a path-following entity. Dispose puts back the level flag, the game-time
 * switch and the player loop, because tests in the shared "Game" collection would otherwise
 * inherit them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using A;
using BehaviourTree;
using Components;
using Events;
using LevelLayers;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.str;
using UnityEngine;
using Xunit;
using static Program.Tests.Game;

namespace Program.Tests {
/// <summary>The entity engine as the boot joins it: its factory, pools, families and the seven systems, run over frames.</summary>
[Collection("Game")]
public class EngineTests : IDisposable {
    /// <summary>
    /// Read only after Boot has run, so it is the factory of the scene this test just booted.
    /// </summary>
    private readonly EntityFactory E;

    public EngineTests() {
        // One boot frame, so the engine and its systems exist before any test adds entities.
        Boot(1);
        E = GameContext.Entities;
    }

    /// <summary>
    /// Some tests set InLevel or switch game time off; both are reset here so the next test starts
    /// outside a level with game time running.
    /// </summary>
    public void Dispose() {
        LevelManager.InLevel = false;
        GameTime.setEnabled(true);
        PlayerLoop.Reset();
    }

    /// <summary>
    /// Components come from the factory, not from new; the removal test relies on this when a freed
    /// component is handed back by the next C call.
    /// </summary>
    private T C<T>() where T : ComponentType { return E.createComponent<T>(typeof(T)); }

    /// <summary>
    /// All components are attached before addEntity, so the entity is registered with its full set;
    /// the created entity is returned for later lookups.
    /// </summary>
    private EntityBase Add(params ComponentType[] components) {
        var e = E.createEntity();
        foreach (var c in components) e.addComponent(c);
        E.addEntity(e);
        return e;
    }

    /// <summary>
    /// The entity list of system T, which the tests treat as that system's family.
    /// </summary>
    private DotList<EntityBase> Family<T>() where T : EntitySystem {
        return E.getSystems().GetSystem<T>(typeof(T)).GetEntities();
    }

    [Fact]
    public void BootAdvancesGameTimeRunsDueJobsAndUpdatesTheSevenSystemsEachFrame() {
        // The boot registers exactly seven systems in its sorted list.
        Assert.Equal(7, E.getSystems().GetSortedSystems().size());
        var ran = 0;
        // The job stays unrun after one frame and has run after the second, so its delay falls
        // between one and two frames of game time.
        GameContext.Jobs.invokeLater(30, () => ran++, "job", false, 0);
        var t = GameTime.getTime(true);
        Frames(1);
        Assert.Equal(0, ran);
        Frames(1);
        Assert.Equal(1, ran);
        // Two frames of 1/60 s each move game time on by 2/60, and the last delta is one frame's
        // 1/60.
        Assert.Equal(t + 2 / 60f, GameTime.getTime(true), 4);
        Assert.Equal(1 / 60f, GameTime.getDelta(), 5);
    }

    [Fact]
    public void FactoryEntitiesCarryComponentsAndIdsAndGoBackToThePoolOnRemoval() {
        var name = C<NameComponent>();
        name.SetName(Str.create("x"));
        var a = Add(name);
        var b = Add(C<NameComponent>());
        // Ids are handed out in sequence: the second entity's id is the first's plus one.
        Assert.Equal(a.getId() + 1, b.getId());
        Assert.Same(name, a.getComponent<NameComponent>(NameComponent.Key));
        Assert.True(a.isAlive());
        // The NoOpSystem family takes an entity holding a NameComponent; the last step of this
        // test shows it drops out once that component is gone.
        Assert.Contains(a.unwrap(), Family<NoOpSystem>().getItems());

        E.removeEntity(a);
        Assert.False(a.isAlive());
        // Removal clears the component, so its name is null again before it is reused.
        Assert.Null(name.getName());
        Assert.DoesNotContain(a.unwrap(), Family<NoOpSystem>().getItems());
        // The freed NameComponent is the very instance C returns next.
        Assert.Same(name, C<NameComponent>());
        var c = E.createEntity();
        // The new entity reuses the removed entity's underlying object, but starts with no
        // components and an id above every earlier one.
        Assert.Same(a.unwrap(), c.unwrap());
        Assert.Equal(0, c.getComponentCount());
        Assert.True(c.getId() > b.getId());

        // Taking a component off moves the entity out of the families that need it.
        b.removeComponent(b.getComponent<NameComponent>(NameComponent.Key));
        // The family is empty because a was already removed and b has just lost the only
        // NameComponent left.
        Assert.Equal(0, Family<NoOpSystem>().size());
    }

    /// <summary>
    /// useGameTime picks the clock the unit moves by; the stop test shows a game-time unit holding
    /// still while game time is off.
    /// </summary>
    private UnitComponent Unit(bool gameTime) {
        var unit = C<UnitComponent>();
        unit.useGameTime = gameTime;
        return unit;
    }

    /// <summary>
    /// The entity moves 0.1 along its path per frame. It only moves when a UnitComponent is given:
    /// the walker built with a null unit never leaves its point.
    /// </summary>
    private PathComponent Walker(out EntityObjectLink link, UnitComponent unit, params Vector3[] points) {
        var path = C<PathComponent>();
        path.points.AddRange(points);
        path.isFollowing = true;
        link = C<EntityObjectLink>();
        link.SetObject(BaseObject.createObject<BaseObject>());
        var move = C<MovementComponent>();
        move.speed = () => 0.1f;
        var e = Add(path, link, move, C<RotationComponent>());
        if (unit != null) e.addComponent(unit);
        return path;
    }

    [Fact]
    public void PathFollowerWalksItsPointsThenClearsItsFlagAndRunsItsCallback() {
        // Trace: three points, one unit of path in all at 0.1 a frame. Frame 1 reaches x 0.1. By
        // frame 7, x is 0.5 and y 0.2. Frame 10 reaches the end, and frame 17 is well past it.
        var path = Walker(out var link, Unit(false), Vector3.zero, new Vector3(0.5f, 0f, 0f), new Vector3(0.5f, 0.5f, 0f));
        var ends = 0;
        path.onEnd = () => ends++;
        // No unit is passed, so this walker is expected to stay at x 0 and keep isFollowing set.
        var idle = Walker(out var idleLink, null, new Vector3(1f, 0f, 0f));
        Frames(1);
        Assert.Equal(1, path.nextIndex);
        Assert.True(link.getObject().transform.localPosition == new Vector3(0.1f, 0f, 0f));
        Frames(6);
        Assert.True(link.Y > 0.1f && link.Y < 0.4f);
        // Depth is the path's z plus y/10000, while walking and after the snap to the end.
        Assert.Equal(link.Y / 10000f, link.Z, 6);
        Assert.True(path.isFollowing);
        Frames(10);
        // At the end the position snaps to the last point, with depth 0.5/10000 from its y.
        Assert.True(link.getPosition() == new Vector3(0.5f, 0.5f, 0.5f / 10000f));
        Assert.False(path.isFollowing);
        Assert.Equal(1, ends);
        // Two more frames add no second call: onEnd runs once when following stops.
        Frames(2);
        Assert.Equal(1, ends);
        Assert.Equal(0f, idleLink.X);
        Assert.True(idle.isFollowing);
    }

    [Fact]
    public void PathEndsOnItsStopCheckAndGameTimeUnitsHoldWhileGameTimeStops() {
        // stopCheck answers true, so the path ends on the first frame with no step taken and onEnd
        // runs once.
        var stopped = Walker(out var stoppedLink, Unit(false), new Vector3(1f, 0f, 0f));
        var ends = 0;
        stopped.onEnd = () => ends++;
        stopped.stopCheck = () => true;
        Walker(out var timedLink, Unit(true), new Vector3(1f, 0f, 0f));
        Walker(out var realLink, Unit(false), new Vector3(1f, 0f, 0f));
        // With game time off, only the unit on real time moves its 0.1; the game-time unit stays
        // at x 0.
        GameTime.setEnabled(false);
        Frames(1);
        Assert.Equal(1, ends);
        Assert.False(stopped.isFollowing);
        Assert.Equal(0f, stoppedLink.X);
        Assert.Equal(0f, timedLink.X);
        Assert.Equal(0.1f, realLink.X, 4);
    }

    [Fact]
    public void LinksThatAskForItUpdateTheirObjectAndAFailingOneIsRegisteredWhileTheRestUpdate() {
        var objects = new List<BaseObject>();
        // Every link starts at (1, 2, 3); ask sets updateEveryFrame, which decides whether the
        // link pushes that position to its object each frame.
        EntityObjectLink Link(bool ask) {
            var o = BaseObject.createObject<BaseObject>();
            objects.Add(o);
            var link = C<EntityObjectLink>();
            link.SetObject(o);
            link.setPosition(new Vector3(1f, 2f, 3f));
            link.updateEveryFrame = ask;
            Add(link);
            return link;
        }
        Link(true);
        var broken = Link(true);
        Link(true);
        Link(false);
        // An object that was never put in the scene has no transform: pushing to it throws.
        typeof(EntityObjectLink).GetField("myObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(broken, new BaseObject());
        // All objects are moved to (9, 9, 9), so only links that push their position show (1, 2,
        // 3) again after the frame.
        foreach (var o in objects) o.transform.localPosition = new Vector3(9f, 9f, 9f);
        var errors = GameContext.Errors.getExceptions().Count;
        Frames(1);
        // Exactly one exception is recorded for the broken link. The links before and after it
        // still push their position, and the link that did not ask keeps (9, 9, 9).
        Assert.Equal(errors + 1, GameContext.Errors.getExceptions().Count);
        Assert.Equal(new Vector3(1f, 2f, 3f), objects[0].transform.localPosition);
        Assert.Equal(new Vector3(1f, 2f, 3f), objects[2].transform.localPosition);
        Assert.Equal(new Vector3(9f, 9f, 9f), objects[3].transform.localPosition);
    }

    /// <summary>
    /// Keeps the last time and delta it was given, and counts its calls.
    /// </summary>
    private class Clock : TimedUpdatable {
        public float time = -1f, dt = -1f;
        public int calls;
        public override void update(float t, float d) { time = t; dt = d; calls++; }
    }

    private class Ticker : Actor {
        public int calls;
        public override void _update() { calls++; }
    }

    private class LevelCounter : LevelUpdatable {
        public int calls;
        public override void update() { calls++; }
    }

    [Fact]
    public void TimedComponentsGetGameTimeAndDeltaWhenFlaggedAndActive() {
        // flagged sets the component's isEnabled and active sets the object's active state; only a
        // clock with both set is updated.
        Clock Timed(bool flagged, bool active) {
            var seq = C<SequenceComponent>();
            seq.updatable = BaseObject.createObject<Clock>();
            seq.updatable.gameObject.SetActive(active);
            seq.isEnabled = flagged;
            Add(seq);
            return (Clock) seq.updatable;
        }
        var on = Timed(true, true);
        var off = Timed(false, true);
        var hidden = Timed(true, false);
        Frames(2);
        Assert.Equal(2, on.calls);
        // The clock gets the current game time and a 1/60 delta.
        Assert.Equal(GameTime.getTime(true), on.time);
        Assert.Equal(1 / 60f, on.dt, 5);
        Assert.Equal(0, off.calls + hidden.calls);
        GameTime.setEnabled(false);
        var stoppedAt = GameTime.getTime(true);
        Frames(1);
        // While game time is off, the clock is still called, but the time it gets stays where it
        // stopped and its delta is 0.
        Assert.Equal(stoppedAt, on.time);
        Assert.Equal(0f, on.dt);
    }

    [Fact]
    public void LevelComponentsUpdateOnlyInsideALevelAndActorsOnlyWhenFlaggedAndActive() {
        // A plain LevelCounter, not a scene object, so it has no active state to check.
        var level = C<LevelUpdateComponent>();
        var counter = new LevelCounter();
        level.updatable = counter;
        Add(level);
        Ticker Actor(bool flagged, bool active) {
            var actor = C<ActorComponent>();
            var ticker = BaseObject.createObject<Ticker>();
            ticker.gameObject.SetActive(active);
            actor.actor = ticker;
            actor.isEnabled = flagged;
            Add(actor);
            return ticker;
        }
        var on = Actor(true, true);
        var off = Actor(false, true);
        var hidden = Actor(true, false);
        Frames(2);
        // Two frames outside a level leave the level counter at 0, while the flagged, active actor
        // runs twice.
        Assert.Equal(0, counter.calls);
        Assert.Equal(2, on.calls);
        Assert.Equal(0, off.calls + hidden.calls);
        LevelManager.InLevel = true;
        Frames(2);
        // After InLevel is set, each of the next two frames updates the counter once.
        Assert.Equal(2, counter.calls);
    }

    [Fact]
    public void CameraIndexFollowsOrientationKeepsItNearABoundaryAndSkipsIdleAnimators() {
        // Each animator gets one "walk" sequence with four cameras, a starting camera index, and a
        // rotation that has facingAngle set.
        MeshAnimator Animated(float angle, bool keep, bool follow, int camera) {
            var animator = BaseObject.createObject<MeshAnimator>();
            var cameras = new FixedSizeList<Sequence>(8);
            for (var i = 0; i < 4; i++) cameras.put(new Sequence());
            animator._sys_addSequence(Str.create("walk"), new Sequence { myCameras = cameras });
            animator.setCameraIndex(camera);
            var anim = C<AnimationComponent>();
            anim.SetAnimator(animator);
            anim.followRotation = follow;
            var rotation = C<RotationComponent>();
            rotation.facingAngle = angle;
            rotation.keepCameraNearBoundary = keep;
            Add(anim, rotation);
            return animator;
        }
        // Four cameras: the boundary between cameras 1 and 2 is at 0.75π ≈ 2.356.
        var follows = Animated(Mathf.PI / 2f, false, true, 0);
        var kept = Animated(2.38f, true, true, 1);
        var far = Animated(2.38f, true, true, 0);
        var plain = Animated(2.38f, false, true, 1);
        var idle = Animated(Mathf.PI, false, false, 0);
        Frames(1);
        // Facing π/2 lies inside camera 1's range, so follows goes from 0 to 1.
        Assert.Equal(1, follows.getCameraIndex());
        // 2.38 is just past the 2.356 boundary, so kept, which already shows camera 1 and keeps
        // near a boundary, stays on 1.
        Assert.Equal(1, kept.getCameraIndex());
        // far starts on camera 0, away from that boundary, so it still moves to 2. plain does not
        // keep, so it also moves to 2.
        Assert.Equal(2, far.getCameraIndex());
        Assert.Equal(2, plain.getCameraIndex());
        // followRotation is off, so idle stays on camera 0 even though it faces π.
        Assert.Equal(0, idle.getCameraIndex());
    }
}
}
