/*
 * Key-frame command setting a part's Visible flag; serialization adds it under the "visible" key.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh {
public class VisibleCommand : KeyFrameCommand {
    private readonly bool myVisible;

    public VisibleCommand(bool visible) {
        myVisible = visible;
    }

    public override void apply(BaseObject part) {
        // Unlike play and stop, applies to any part.
        part.Visible = myVisible;
    }

    public override void serialize(JsonSerializer json) {
        base.serialize(json);
        json.add("visible", myVisible);
    }
}
}
