using BehaviourTree;
using LevelLayers;

namespace Components {
/// <summary>
/// The entity's blackboard: values and actions by key, shared by its brain's nodes.
/// </summary>
public class ActionsComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(ActionsComponent));
    public Blackboard blackboard = new Blackboard();
}
}
