using A;
using BehaviourTree;
using Components;
using Events;
using ni.game.based;
using ni.utils.str;
using UnityEngine;
namespace ni.game.units
{
    /// <summary>
    /// Gives units their brains and sends them along paths.
    /// </summary>
    public static class UnitsManager
    {
        /// <summary>
        /// Gives the unit an actor that ticks the brain; the actor is a child of the unit's view,
        /// so a hidden unit's brain pauses with it.
        /// </summary>
        public static void insertBrain(EditablePart e, Node brain)
        {
            w link = e.getComponent<w>(w.ccu);
            if (link == null)
            {
                link = e.getComponent<w>(GameContext.Entities.A<w>(typeof(w)));
            }
            Actor actor = BaseObject.createObject<Actor>(null, true);
            actor.name = "brain";
            ActionsComponent actions = e.getComponent<ActionsComponent>(ActionsComponent.byd);
            actor.runner = new TreeRunner(e, actions != null ? actions.bye : new Blackboard());
            actor.runner.SetRootNode(brain);
            EntityObjectLink view = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            if (view != null && view.getObject() != null)
            {
                view.getObject().addChild(actor);
            }
            else
            {
                GameContext.addObject(actor);
            }
            link.ccv = actor;
            link.ccw = true;
        }

        /// <summary>
        /// Restarts the unit's brain with a new root.
        /// </summary>
        public static void setTaskToBrain(EditablePart e, Node brain)
        {
            TreeRunner runner = e.getComponent<w>(w.ccu).ccv.runner;
            runner.Reset();
            runner.SetRootNode(brain);
        }

        public static void sendCharacterToBase(EditablePart c, EditablePart baseEntity, Str dot)
        {
            if (baseEntity != null)
            {
                moveCharacterTo(c, DotComponent.getDotPosition(baseEntity, dot));
            }
        }

        /// <summary>
        /// Sets a one-point path to the position and starts following it.
        /// </summary>
        public static void moveCharacterTo(EditablePart c, Vector3 position)
        {
            PathComponent path = c.getComponent<PathComponent>(PathComponent.cae);
            path.A();
            path.cag.Add(position);
            path.caf = true;
        }
    }
}
