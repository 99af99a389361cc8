/*
 * An event that carries only a Str name, set at construction.
 */
using ni.utils.str;

namespace Events {
public class NamedEvent : ni.events.AbstractEvent {
    public Str Name;

    public NamedEvent(Str name) { Name = name; }
}
}
