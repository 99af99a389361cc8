/*
 * Key-frame command resuming playback of a MeshAnimator part; other part types are ignored.
 */
using ni.game.based;

namespace ni.animation.mesh {
public class PlayCommand : KeyFrameCommand {
    public override void apply(BaseObject part) {
        MeshAnimator animator = part as MeshAnimator;
        if (animator != null) {
            animator.setPlaying(true);
        }
    }
}
}
