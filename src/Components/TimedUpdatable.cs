using ni.game.based;

namespace Components {
/// <summary>
/// A scene object updated with the game time (TimedComponentSystem).
/// </summary>
public class TimedUpdatable : BaseObject {
    public virtual void update(float time, float dt) { }
}
}
