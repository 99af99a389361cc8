using ni.animation.mesh;
using ni.serialization;

namespace ni.animation {
/// <summary>One part of a composite: "file" (the part's animation), "name" (part name), "type".</summary>
public class AnimatorPartSerializer {
    private readonly string myFileName;
    private readonly string myPartName;
    private readonly PartTypeEnum myType;

    public AnimatorPartSerializer(string fileName, string partName, PartTypeEnum type) {
        myFileName = fileName;
        myPartName = partName;
        myType = type;
    }

    internal void write(JsonSerializer json) {
        json.add("file", myFileName);
        json.add("name", myPartName);
        json.add("type", myType.ToString());
    }
}
}
