using Events;
using LevelLayers;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.math;
using UnityEngine;

namespace Components {
public class CameraFollowSystem : EntitySystem {
    private const float AngleTolerance = 0.05f;

    public CameraFollowSystem() :
        base(global::A.GameContext.Entities.A(typeof(RotationComponent), typeof(AnimationComponent))
            .a()) { }

    protected override void ProcessEntity(EntityBase h, float p) {
        var animation = h.getComponent<AnimationComponent>(AnimationComponent.Key);
        // Entities that are not animating, have no active animator or have no orientation are
        // skipped.
        if (!animation.bzo) return;
        
        var meshAnimator = animation.getAnimator();
        if (meshAnimator == null || !meshAnimator.isActiveDeeply()) return;
        
        var orientation = h.getComponent<RotationComponent>(RotationComponent.bzy);
        if (orientation == null) return;

        int getCamerasCount = meshAnimator.getCamerasCount();
        int num;
        if (orientation.cab) {
            num = RotationComponent.A(orientation.caa, getCamerasCount);
            var cameraIndex = meshAnimator.getCameraIndex();
            // While keepCameraNearBoundary is set, the camera is kept if it matches the index for
            // facingAngle or for facingAngle ± 0.05. This stops flipping between neighbouring
            // cameras near a boundary.
            if (cameraIndex == num || cameraIndex == RotationComponent.A(orientation.caa + AngleTolerance, getCamerasCount) || cameraIndex == RotationComponent.A(orientation.caa - AngleTolerance, getCamerasCount)) return;
        } else num = orientation.A(getCamerasCount);
        meshAnimator.setCameraIndex(num);
    }
}
}
