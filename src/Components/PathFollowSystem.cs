using ni.utils.math;
using Events;
using LevelLayers;
using ni.game.based;
using UnityEngine;

namespace Components {
public class PathFollowSystem : EntitySystem {
    public PathFollowSystem() : base(global::A.GameContext.Entities.A(typeof(PathComponent), typeof(EntityObjectLink), typeof(MovementComponent), typeof(UnitComponent))
        .a()) { }

    protected override void ProcessEntity(EntityBase entity, float dt) {
        // For units with useGameTime, the GameTime delta replaces the delta passed in.
        if (entity.getComponent<UnitComponent>(UnitComponent.cbg).cbh) dt = global::A.GameTime.B();

        var path = entity.getComponent<PathComponent>(PathComponent.cae);
        if (path.caf) {
            var list = path.cag;
            var index = path.a;
            // The path ends when the index passes the last point or the stop check returns true.
            // isFollowing is cleared before the completion callback runs.
            if (index >= list.Count || path.cai != null && path.cai.Invoke()) {
                path.caf = false;
                path.caj?.Invoke();
                return;
            }
            var vector3 = entity.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            var vector4 = vector3.getPosition();
            // Step = speed × dt × 60, capped at 0.25. For example, speed 0.1 at dt 1/60 gives 0.1.
            var num = entity.getComponent<MovementComponent>(MovementComponent.can).cao.Invoke() * dt * 60;
            if (num > 0.25f) num = 0.25f;
            // b.sqrMagnitude is 2·num², so a point counts as reached within num·√2; at num 0.25
            // that is about 0.354.
            var b = Vector2.one * num;
            var flag = false;
            Vector2 vector2;
            // Consecutive points already within reach are skipped, and the saved index keeps them
            // from being visited again.
            for (; index < list.Count; index++) {
                var vector5 = list[index];
                vector2 = new Vector2(vector5.x - vector4.x, vector5.y - vector4.y);
                if (vector2.sqrMagnitude > b.sqrMagnitude) {
                    flag = true;
                    break;
                }
            }
            path.a = index;
            if (flag) {
                var vector6 = list[index];
                var vector7 = vector6;
                if (index > 0) vector7 = list[index - 1];
                var vector8 = (Vector2) vector6;
                vector2 = new Vector2(vector8.x - vector4.x, vector8.y - vector4.y);
                var vector9 = vector2.normalized * num;
                var component = entity.getComponent<RotationComponent>(RotationComponent.bzy);
                if (component != null) {
                    // The y difference is doubled only for facingAngle, not for movement.
                    var vector10 = new Vector2(vector8.x - vector4.x, (vector8.y - vector4.y) * 2f);
                    component.caa = BehaviourTree.M.A(vector10);
                    // With a zero step the unscaled direction is passed, so facing still updates.
                    if (NIMathUtils.equal(num, 0f)) component.A(vector2.normalized);
                    else component.A(vector9);
                }
                var num2 = vector4.y + vector9.y;
                vector3.X = vector4.x + vector9.x;
                vector3.Y = num2;
                // Depth follows the previous point's z, offset by y/10000.
                vector3.Z = vector7.z + num2 / 10000f;
                return;
            }
            // Every remaining point is within reach, so the unit snaps to the last one. isFollowing
            // stays true, so the next frame ends the path.
            var vector11 = list[list.Count - 1];
            var y = vector11.y;
            vector3.X = vector11.x;
            vector3.Y = y;
            vector3.Z = vector11.z + y / 10000f;
        }
    }
}
}
