using ni.serialization;
using ni.utils.str;

namespace ni.animation {
/// <summary>
/// Writes an animation file: {"ver":"1.0","format":"meshAnimator","objects":[...]}, one item per
/// AnimatorObjectSerializer. AnimatorRegistry reads the same format.
/// </summary>
public class AnimatorSerializer {
    private readonly JsonSerializer myRoot = new JsonSerializer();
    private JsonSerializer.Array myObjects;

    public AnimatorSerializer(Str name, AnimatorType type) {
        myRoot.add("ver", "1.0");
        myRoot.add("format", type.ToString());
        if (!Str.isNullOrEmpty(name)) {
            myRoot.add("name", name);
        }
    }

    public void addObject(AnimatorObjectSerializer objectSerializer) {
        if (myObjects == null) {
            myObjects = myRoot.addArray("objects", null);
        }
        objectSerializer.attach(myObjects.addItem());
    }

    /// <summary>Writes the file, creating its folders. The flag is kept for the callers and has no effect here.</summary>
    public void writeToFile(string path, bool flag) {
        new WriteToDiskSimple(path).writeToDisk(myRoot.serialize());
    }
}
}
