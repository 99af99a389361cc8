using LevelLayers;
using ni.utils.str;

namespace Components {
/// <summary>
/// An entity's or part's name, with the level data that goes with it.
/// </summary>
public class NameComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(NameComponent));
    public int myDirection;
    public Str myDescription;
    public Str myVariant;
    private Str myName;
    private bool myDecor;

    public Str getName() { return myName; }
    public void SetName(Str n) { myName = n; }
    public int getDirection() { return myDirection; }
    public Str getDescription() { return myDescription; }
    public Str getVariant() { return myVariant; }
    public void setDecor(bool d) { myDecor = d; }

    /// <summary>Decorations are not parts of a construction.</summary>
    public bool isNotConstructionPart() { return myDecor; }
}
}
