using System.Collections.Generic;
using A;
using App.Locking;
using Events;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.str;
namespace ni.game.logic.features
{
    /// <summary>
    /// A descriptor feature: its actions, done over the feature's duration.
    /// </summary>
    public class FeatureBase
    {
        private readonly List<ActionBase> myActions = new List<ActionBase>();

        /// <summary>Seconds the actions take.</summary>
        private float myDuration;

        /// <summary>
        /// Makes the feature named in a descriptor's "features" object from its JSON data:
        /// "duration" (seconds) and "actions" (items with a "type").
        /// </summary>
        public static FeatureBase create(string name, JsonSerializer data)
        {
            FeatureBase feature = name == ActorWorkFeature.NAME ? new ActorWorkFeature() : new FeatureBase();
            feature.load(data);
            return feature;
        }

        protected virtual void load(JsonSerializer data)
        {
            myDuration = data.getFloat("duration", 0f);
            JsonSerializer.Array actions = data.getArray("actions");
            for (int i = 0; actions != null && i < actions.size(); i++)
            {
                myActions.Add(ActionBase.create(actions.getItem(i)));
            }
        }

        /// <summary>
        /// Null when the feature has no action of the type.
        /// </summary>
        public List<ActionBase> getActionsByType(Str type)
        {
            List<ActionBase> list = myActions.FindAll(action => action.getType() == type);
            return list.Count > 0 ? list : null;
        }

        /// <summary>
        /// Runs the actions for the entity, then calls onDone once the feature's duration has
        /// passed.
        /// </summary>
        public void doActions(EditablePart entity, ActionCallback onDone)
        {
            for (int i = 0; i < myActions.Count; i++)
            {
                myActions[i].execute(entity);
            }
            GameContext.Jobs.invokeLater(myDuration * 1000f, onDone, "doActions", false, 0);
        }
    }
}
