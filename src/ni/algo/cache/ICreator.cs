/*
 * ObjectsPool gets new objects from the no-argument create when no freed object is kept.
 */
namespace ni.algo.cache {
public interface ICreator {
    object create(string name);
    object create();
    string getAllocatorName();
}
}
