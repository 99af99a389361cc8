namespace ni.events {
/// <summary>Base of every event sent through the EventBus.</summary>
public class AbstractEvent {
}
}
