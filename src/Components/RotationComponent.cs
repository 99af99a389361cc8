using LevelLayers;
using UnityEngine;

namespace Components {
/// <summary>
/// facingAngle, the facing angle (radians), from which the animator's camera is chosen: the
/// cameras are spread evenly over the full turn, camera 0 at angle 0. keepCameraNearBoundary
/// keeps the current camera near a boundary (CameraFollowSystem).
/// </summary>
public class RotationComponent : ComponentType {
    public static readonly int bzy = indexOf(typeof(RotationComponent));
    public float caa;
    public bool cab;

    public static int A(float angle, int camerasCount) {
        if (camerasCount <= 0) return 0;
        var index = Mathf.RoundToInt(angle / (2f * Mathf.PI) * camerasCount) % camerasCount;
        return index < 0 ? index + camerasCount : index;
    }

    public int A(int camerasCount) { return A(caa, camerasCount); }

    /// <summary>Faces along a screen direction; y counts double, as in PathFollowSystem.</summary>
    public void A(Vector3 dir) {
        if (dir.x != 0f || dir.y != 0f) caa = BehaviourTree.M.A(new Vector2(dir.x, dir.y * 2f));
    }
}
}
