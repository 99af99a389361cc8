/*
 * Base of the actions a key frame runs on its part. serialize writes the class name as "type", and
 * deserialize maps the four known names back to commands, giving null for any other name.
 */
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh {
/// <summary>An action a key frame runs on its part when the frame is reached.</summary>
public abstract class KeyFrameCommand {
    public abstract void apply(BaseObject part);

    public virtual void serialize(JsonSerializer json) {
        json.add("type", GetType().Name);
    }

    public static KeyFrameCommand deserialize(JsonSerializer json) {
        switch (json.getString("type", "")) {
            case "PlayCommand": return new PlayCommand();
            case "StopCommand": return new StopCommand();
            case "SetFPSCommand": return new SetFPSCommand(json.getInt("fps", 30));
            case "VisibleCommand": return new VisibleCommand(json.getBool("visible", true));
        }
        return null;
    }
}
}
