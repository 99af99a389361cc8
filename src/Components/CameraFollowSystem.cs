/*
 * Chooses which of the mesh animator's cameras to show, based on where the entity faces. It acts
 * only when followRotation is set and the animator exists and is active in the hierarchy. The
 * target index then comes either from facingAngle with a tolerance band around it, or from the
 * RotationComponent's own getCameraIndex. The result is written back to the animator.
 */
using Events;
using LevelLayers;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.math;
using UnityEngine;

namespace Components {
public class CameraFollowSystem : EntitySystem {
    /// <summary>
    /// Amount added to and subtracted from facingAngle when testing whether the current camera is
    /// still acceptable, in the same units as facingAngle.
    /// </summary>
    private const float AngleTolerance = 0.05f;

    public CameraFollowSystem() :
        base(global::A.GameContext.Entities.createFilterBuilder(typeof(RotationComponent), typeof(AnimationComponent))
            .build()) { }

    protected override void ProcessEntity(EntityBase entity, float deltaTime) {
        var animation = entity.getComponent<AnimationComponent>(AnimationComponent.Key);
        if (!animation.followRotation) return;
        
        var meshAnimator = animation.getAnimator();
        if (meshAnimator == null || !meshAnimator.isActiveDeeply()) return;
        
        var orientation = entity.getComponent<RotationComponent>(RotationComponent.Key);
        if (orientation == null) return;

        int camerasCount = meshAnimator.getCamerasCount();
        int targetIndex;
        if (orientation.keepCameraNearBoundary) {
            targetIndex = RotationComponent.cameraIndexOf(orientation.facingAngle, camerasCount);
            var cameraIndex = meshAnimator.getCameraIndex();
            // While keepCameraNearBoundary is set, the camera is kept if it matches the index for
            // facingAngle or for facingAngle ± 0.05. This stops flipping between neighbouring
            // cameras near a boundary.
            if (cameraIndex == targetIndex || cameraIndex == RotationComponent.cameraIndexOf(orientation.facingAngle + AngleTolerance, camerasCount) || cameraIndex == RotationComponent.cameraIndexOf(orientation.facingAngle - AngleTolerance, camerasCount)) return;
        } else targetIndex = orientation.getCameraIndex(camerasCount);
        meshAnimator.setCameraIndex(targetIndex);
    }
}
}
