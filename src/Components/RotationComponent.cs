using LevelLayers;
using UnityEngine;

namespace Components {
/// <summary>
/// facingAngle, the facing angle (radians), from which the animator's camera is chosen: the
/// cameras are spread evenly over the full turn, camera 0 at angle 0. keepCameraNearBoundary
/// keeps the current camera near a boundary (CameraFollowSystem).
/// </summary>
public class RotationComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(RotationComponent));
    public float facingAngle;
    public bool keepCameraNearBoundary;

    public static int cameraIndexOf(float angle, int camerasCount) {
        if (camerasCount <= 0) return 0;
        var index = Mathf.RoundToInt(angle / (2f * Mathf.PI) * camerasCount) % camerasCount;
        return index < 0 ? index + camerasCount : index;
    }

    public int getCameraIndex(int camerasCount) { return cameraIndexOf(facingAngle, camerasCount); }

    /// <summary>Faces along a screen direction; y counts double, as in PathFollowSystem.</summary>
    public void faceDirection(Vector3 dir) {
        if (dir.x != 0f || dir.y != 0f) facingAngle = BehaviourTree.AngleUtils.FacingAngle(new Vector2(dir.x, dir.y * 2f));
    }
}
}
