using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh {
/// <summary>Plays the part at its own frame rate instead of its sequence's.</summary>
public class SetFPSCommand : KeyFrameCommand {
    private readonly int myFPS;

    public SetFPSCommand(int fps) {
        myFPS = fps;
    }

    public override void apply(BaseObject part) {
        MeshAnimator animator = part as MeshAnimator;
        if (animator != null) {
            animator.setFPS(myFPS);
        }
    }

    public override void serialize(JsonSerializer json) {
        base.serialize(json);
        json.add("fps", myFPS);
    }
}
}
