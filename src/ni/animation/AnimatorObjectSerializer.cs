using ni.serialization;
using ni.utils.str;

namespace ni.animation {
/// <summary>
/// One animation object of a file: "name", "t" (category), "composite", "shadow", then its
/// "sequences" and "parts". Serializer is its JSON node, available once added to an AnimatorSerializer.
/// </summary>
public class AnimatorObjectSerializer {
    public JsonSerializer Serializer;

    private readonly Str myName;
    private readonly string myCategory;
    private readonly bool myComposite;
    private readonly bool myShadow;
    private JsonSerializer.Array mySequences;
    private JsonSerializer.Array myParts;

    public AnimatorObjectSerializer(Str name, string category, bool composite, bool shadow) {
        myName = name;
        myCategory = category;
        myComposite = composite;
        myShadow = shadow;
    }

    internal void attach(JsonSerializer node) {
        Serializer = node;
        Serializer.add("name", myName);
        Serializer.add("t", myCategory ?? "");
        Serializer.add("composite", myComposite);
        Serializer.add("shadow", myShadow);
    }

    public void addSequence(AnimatorSequenceSerializer sequence) {
        if (mySequences == null) {
            mySequences = Serializer.addArray("sequences", null);
        }
        sequence.attach(mySequences.addItem());
    }

    public void addPart(AnimatorPartSerializer part) {
        if (myParts == null) {
            myParts = Serializer.addArray("parts", null);
        }
        part.write(myParts.addItem());
    }
}
}
