namespace Events
{
    using ni.events;
    using ni.game.spots;

    public class DotSelectedEvent : AbstractEvent
    {
        public Dot dot;

        public DotSelectedEvent(Dot i_dot)
        {
            dot = i_dot;
        }
    }

    /// <summary>Fired after a dot's spot was dropped and the dot took its new position.</summary>
    public class DotMovedEvent : AbstractEvent
    {
        public Dot dot;

        public DotMovedEvent(Dot i_dot)
        {
            dot = i_dot;
        }
    }
}
