/*
 * Holds one keyed pose of a named composite part and carries it to and from JSON.
 * AnimatorRegistry.readSequence calls deserialize once for each item of a sequence's "keyframes"
 * array. deserialize reads the same keys that serialize writes: part, frame, optional sequence,
 * camera, "params" and optional "commands". At run time getPart finds the part on an animator by
 * myPartName, and apply poses it with the parameters, then runs the commands.
 */
using System.Collections.Generic;
using BehaviourTree;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.animation.mesh {
/// <summary>The pose of one composite part at one frame: tween parameters plus commands.</summary>
public class KeyFrame {
    /// <summary>
    /// Null unless the JSON has a "sequence" key, and serialize then leaves the key out, so a round
    /// trip keeps it absent.
    /// </summary>
    public Str mySequence;
    /// <summary>Camera slot the key belongs to, -1 when untagged.</summary>
    public int myCamera = -1;
    public BaseObject myPart;
    public Str myPartName;
    /// <summary>
    /// Read from "frame", and 0 when that key is missing.
    /// </summary>
    public int myFrame;
    public FixedSizeList<KeyFrameCommand> myCommands;

    /// <summary>
    /// Applied in the order they were added, which is also the order serialize writes them and
    /// deserialize reads them back. Two parameters of the same kind therefore overwrite each other,
    /// and the later one wins.
    /// </summary>
    private readonly List<KeyParameter> myParameters = new List<KeyParameter>();

    public void addTweenParameters(KeyParameter parameter) {
        myParameters.Add(parameter);
    }

    public void clearTweenParameters() {
        myParameters.Clear();
    }

    /// <summary>The animator's current object for this key's part, or null.</summary>
    public BaseObject getPart(MeshAnimator animator) {
        SequencePart part = animator.getPart(myPartName);
        return part != null ? part.mySequencePart : null;
    }

    /// <summary>Poses the part: sets every parameter, then runs the commands.</summary>
    public void apply(BaseObject part) {
        for (int i = 0; i < myParameters.Count; ++i) {
            myParameters[i].apply(part);
        }
        // myCommands stays null when the JSON had no "commands" array.
        if (myCommands != null) {
            for (int i = 0; i < myCommands.size(); ++i) {
                myCommands.get(i).apply(part);
            }
        }
    }

    public void serialize(JsonSerializer json) {
        json.add("part", myPartName);
        json.add("frame", myFrame);
        if (mySequence != null) {
            json.add("sequence", mySequence);
        }
        json.add("camera", myCamera);
        // "params" is always written, even when empty, while "commands" is written only when there
        // is at least one command.
        JsonSerializer.Array parameters = json.addArray("params", null);
        for (int i = 0; i < myParameters.Count; ++i) {
            myParameters[i].serialize(parameters.addItem());
        }
        // An empty list writes nothing, just like a null one, so after a round trip myCommands
        // comes back null.
        if (myCommands != null && myCommands.size() > 0) {
            JsonSerializer.Array commands = json.addArray("commands", null);
            for (int i = 0; i < myCommands.size(); ++i) {
                myCommands.get(i).serialize(commands.addItem());
            }
        }
    }

    public static KeyFrame deserialize(JsonSerializer json) {
        KeyFrame keyFrame = new KeyFrame();
        keyFrame.myPartName = json.getStr("part");
        keyFrame.myFrame = json.getInt("frame", 0);
        if (json.has("sequence")) {
            keyFrame.mySequence = json.getStr("sequence");
        }
        // A missing "camera" gives -1, the untagged value, and serialize writes -1 back.
        keyFrame.myCamera = json.getInt("camera", -1);
        JsonSerializer.Array parameters = json.getArray("params");
        for (int i = 0; parameters != null && i < parameters.size(); ++i) {
            keyFrame.addTweenParameters(KeyParameter.deserialize(parameters.getItem(i)));
        }
        JsonSerializer.Array commands = json.getArray("commands");
        if (commands != null) {
            // The list is sized for every item. Types that KeyFrameCommand.deserialize does not
            // know come back null and are not put, so the list may end up holding fewer commands
            // than items.
            keyFrame.myCommands = new FixedSizeList<KeyFrameCommand>(commands.size());
            for (int i = 0; i < commands.size(); ++i) {
                KeyFrameCommand command = KeyFrameCommand.deserialize(commands.getItem(i));
                if (command != null) {
                    keyFrame.myCommands.put(command);
                }
            }
        }
        return keyFrame;
    }
}
}
