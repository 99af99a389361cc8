/*
 * Base for objects that apply a change to a given EditablePart.
 */
using Events;

namespace LevelLayers {
public abstract class EntityModifier {
    public abstract void apply(EditablePart part);
}
}
