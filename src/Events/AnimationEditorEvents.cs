namespace Events
{
    using ni.events;

    /// <summary>The mesh animation editor switched to another frame.</summary>
    public class FrameChangedEvent : AbstractEvent
    {
    }

    /// <summary>A part was deleted from the edited composite.</summary>
    public class PartRemovedEvent : AbstractEvent
    {
    }

    /// <summary>A sequence was added to the edited composite.</summary>
    public class SequencesChangedEvent : AbstractEvent
    {
    }
}
