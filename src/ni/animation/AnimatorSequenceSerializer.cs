using ni.serialization;

namespace ni.animation {
/// <summary>
/// One sequence of an object: "name" ("sequence/camera" for a camera slot), "fps", optional
/// "compositeFrames", "frames" and the "keyframes" array the callers add to Serializer.
/// </summary>
public class AnimatorSequenceSerializer {
    public JsonSerializer Serializer;

    private readonly string myName;
    private readonly int myFPS;
    private JsonSerializer.Array myFrames;

    public AnimatorSequenceSerializer(AnimatorObjectSerializer owner, string name, int fps) {
        myName = name;
        myFPS = fps;
    }

    internal void attach(JsonSerializer node) {
        Serializer = node;
        Serializer.add("name", myName);
        Serializer.add("fps", myFPS);
    }

    public void setCompositeFrameCount(int count) {
        Serializer.add("compositeFrames", count);
    }

    public void addFrame(AnimatorFrameSerializer frame) {
        if (myFrames == null) {
            myFrames = Serializer.addArray("frames", null);
        }
        frame.write(myFrames.addItem());
    }
}
}
