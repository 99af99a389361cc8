using ni.game.based;
using ni.utils.str;

namespace ni.animation.mesh {
/// <summary>A part of a composite animator: its scene object and its part name.</summary>
public class SequencePart {
    public BaseObject mySequencePart;
    public Str mySequenceName;
    /// <summary>An independent part is saved with the composite and edited on its own.</summary>
    public bool myIndependent;
}
}
