using System.Collections.Generic;

namespace ni.algo.cache {
/// <summary>
/// Keeps up to capacity freed objects for reuse; new ones come from the creator.
/// </summary>
public class ObjectsPool {
    private readonly Stack<object> myFree = new Stack<object>();
    private int myCapacity;
    private ICreator myCreator;

    /// <summary>The last two arguments are not used.</summary>
    public void _init(string name, int capacity, ICreator creator, object arg4, object arg5) {
        myCapacity = capacity;
        myCreator = creator;
    }

    public object allocPooledObject() {
        return myFree.Count > 0 ? myFree.Pop() : myCreator.create();
    }

    public void dispose(object obj) {
        if (myFree.Count < myCapacity) myFree.Push(obj);
    }
}
}
