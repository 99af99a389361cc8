using System;
using UnityEngine;

namespace BehaviourTree {
public static class AngleUtils {
    /// <summary>Facing angle of a direction, in radians (atan2), as RotationComponent.facingAngle keeps it.</summary>
    public static float FacingAngle(Vector2 v) {
        return (float) Math.Atan2(v.y, v.x);
    }
}
}
