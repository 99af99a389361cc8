using ni.utils.math;
using Events;
using LevelLayers;
using ni.game.based;
using UnityEngine;

namespace Components {
public class PathFollowSystem : EntitySystem {
    public PathFollowSystem() : base(global::A.GameContext.Entities.createFilterBuilder(typeof(PathComponent), typeof(EntityObjectLink), typeof(MovementComponent), typeof(UnitComponent))
        .build()) { }

    protected override void ProcessEntity(EntityBase entity, float dt) {
        // For units with useGameTime, the GameTime delta replaces the delta passed in.
        if (entity.getComponent<UnitComponent>(UnitComponent.Key).useGameTime) dt = global::A.GameTime.getDelta();

        var path = entity.getComponent<PathComponent>(PathComponent.Key);
        if (path.isFollowing) {
            var list = path.points;
            var index = path.nextIndex;
            // The path ends when the index passes the last point or the stop check returns true.
            // isFollowing is cleared before the completion callback runs.
            if (index >= list.Count || path.stopCheck != null && path.stopCheck.Invoke()) {
                path.isFollowing = false;
                path.onEnd?.Invoke();
                return;
            }
            var link = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            var position = link.getPosition();
            // Step = speed × dt × 60, capped at 0.25. For example, speed 0.1 at dt 1/60 gives 0.1.
            var step = entity.getComponent<MovementComponent>(MovementComponent.Key).speed.Invoke() * dt * 60;
            if (step > 0.25f) step = 0.25f;
            // reach.sqrMagnitude is 2·step², so a point counts as reached within step·√2; at step 0.25
            // that is about 0.354.
            var reach = Vector2.one * step;
            var outOfReach = false;
            Vector2 delta;
            // Consecutive points already within reach are skipped, and the saved index keeps them
            // from being visited again.
            for (; index < list.Count; index++) {
                var point = list[index];
                delta = new Vector2(point.x - position.x, point.y - position.y);
                if (delta.sqrMagnitude > reach.sqrMagnitude) {
                    outOfReach = true;
                    break;
                }
            }
            path.nextIndex = index;
            if (outOfReach) {
                var target = list[index];
                var previous = target;
                if (index > 0) previous = list[index - 1];
                var targetXY = (Vector2) target;
                delta = new Vector2(targetXY.x - position.x, targetXY.y - position.y);
                var move = delta.normalized * step;
                var rotation = entity.getComponent<RotationComponent>(RotationComponent.Key);
                if (rotation != null) {
                    // The y difference is doubled only for facingAngle, not for movement.
                    var facing = new Vector2(targetXY.x - position.x, (targetXY.y - position.y) * 2f);
                    rotation.facingAngle = BehaviourTree.AngleUtils.FacingAngle(facing);
                    // With a zero step the unscaled direction is passed, so facing still updates.
                    if (NIMathUtils.equal(step, 0f)) rotation.faceDirection(delta.normalized);
                    else rotation.faceDirection(move);
                }
                var newY = position.y + move.y;
                link.X = position.x + move.x;
                link.Y = newY;
                // Depth follows the previous point's z, offset by y/10000.
                link.Z = previous.z + newY / 10000f;
                return;
            }
            // Every remaining point is within reach, so the unit snaps to the last one. isFollowing
            // stays true, so the next frame ends the path.
            var last = list[list.Count - 1];
            var lastY = last.y;
            link.X = last.x;
            link.Y = lastY;
            link.Z = last.z + lastY / 10000f;
        }
    }
}
}
