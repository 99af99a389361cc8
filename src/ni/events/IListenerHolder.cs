namespace ni.events {
/// <summary>Returned by EventBus.registerListener; unlisten detaches the handler.</summary>
public interface IListenerHolder {
    void unlisten();
}
}
