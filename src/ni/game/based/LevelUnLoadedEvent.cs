using ni.events;

namespace ni.game.based
{
    /// <summary>
    /// Fired after the current level's entities and objects are destroyed.
    /// </summary>
    public class LevelUnLoadedEvent : AbstractEvent
    {
    }
}
