/*
 * Behaviour-tree condition that returns A when the entity stands near a spot of the current level
 * whose name equals the given name, and returns a otherwise.
 */
using ni.game.based;
using ni.game.logic;
using BehaviourTree;
using Events;

namespace BehaviourNodes2 {
public class IfAtSpotNode : Node {
    private ni.utils.str.Str mySpotName;
    
    public IfAtSpotNode(ni.utils.str.Str spotName) : base("IfAtSpot") { mySpotName = spotName; }
    
    /// <summary>
    /// Spots are checked in order, and the first one with a matching name that is close enough
    /// wins, so another spot with the same name can still succeed after a distant one. A null level
    /// or a null spot list gives a.
    /// </summary>
    public override NodeStatus Evaluate(EditablePart entity, TreeRunner runner, NodeStatus status = NodeStatus.B) {
        var level = (EELevelObject)LevelObject.getLevelObject();
        if (level != null) {
            var spots = level.getSpots();
            if (spots == null) return NodeStatus.a;
            
            for (var i = 0; i < spots.size(); i++) {
                var nameComponent = spots.get(i).getComponent<Components.NameComponent>(Components.NameComponent.Key);
                if (nameComponent == null || nameComponent.getName() != mySpotName) continue;
                
                var offset = spots.get(i).getComponent<Components.EntityObjectLink>(Components.EntityObjectLink.Key).getPosition() - entity.getComponent<Components.EntityObjectLink>(Components.EntityObjectLink.Key).getPosition();
                // A matching spot at a squared distance of 0.5 or more, about 0.71 units, is
                // passed over for the next one.
                if (offset.sqrMagnitude >= 0.5f) continue;

                return NodeStatus.A;
            }
        }

        return NodeStatus.a;
    }
}
}
