using System;
using System.Collections.Generic;

namespace ni.events {
/// <summary>
/// Sends an event to the handlers registered for its runtime type and for each of its base
/// classes. Handlers added or removed during a dispatch take effect from the next one, except that
/// a removed handler is never called again.
/// </summary>
public class EventBus {
    private readonly Dictionary<Type, List<Listener>> myListeners = new Dictionary<Type, List<Listener>>();

    public IListenerHolder registerListener<T>(Action<T> handler) {
        if (!myListeners.TryGetValue(typeof(T), out var list)) {
            list = new List<Listener>();
            myListeners.Add(typeof(T), list);
        }
        var listener = new Listener(list, e => handler((T) e));
        list.Add(listener);
        return listener;
    }

    public void fireEvent<T>(T evt) {
        for (var type = evt.GetType(); type != null; type = type.BaseType) {
            if (!myListeners.TryGetValue(type, out var list) || list.Count == 0) continue;
            foreach (var listener in list.ToArray()) {
                if (listener.myActive) listener.myHandler(evt);
            }
        }
    }

    private class Listener : IListenerHolder {
        private readonly List<Listener> myList;
        public readonly Action<object> myHandler;
        public bool myActive = true;

        public Listener(List<Listener> list, Action<object> handler) {
            myList = list;
            myHandler = handler;
        }

        public void unlisten() {
            myActive = false;
            myList.Remove(this);
        }
    }
}
}
