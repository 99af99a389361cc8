using ni.game.based;
using ni.game.logic;
using BehaviourTree;
using Events;

namespace BehaviourNodes2 {
public class IfAtSpotNode : Node {
    private ni.utils.str.Str myTargetClass;
    
    public IfAtSpotNode(ni.utils.str.Str h) : base("IfAtSpot") { myTargetClass = h; }
    
    public override NodeStatus Evaluate(EditablePart h, TreeRunner p, NodeStatus q = NodeStatus.B) {
        // With no level object, or no spots, the node returns a.
        var bjeLevelObject = (EELevelObject)LevelObject.getLevelObject();
        if (bjeLevelObject != null) {
            var spots = bjeLevelObject.getSpots();
            if (spots == null) return NodeStatus.a;
            
            for (var i = 0; i < spots.size(); i++) {
                var nameComponent = spots.get(i).getComponent<Components.NameComponent>(Components.NameComponent.Key);
                if (nameComponent == null || nameComponent.getName() != myTargetClass) continue;
                
                var offset = spots.get(i).getComponent<Components.EntityObjectLink>(Components.EntityObjectLink.Key).getPosition() - h.getComponent<Components.EntityObjectLink>(Components.EntityObjectLink.Key).getPosition();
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
