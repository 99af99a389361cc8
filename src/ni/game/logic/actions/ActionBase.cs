using Events;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.actions
{
    /// <summary>
    /// An action of a feature, built from its descriptor data ("type" selects the class).
    /// </summary>
    public class ActionBase
    {
        protected readonly JsonSerializer myData;

        public ActionBase(JsonSerializer data)
        {
            myData = data;
        }

        public Str getType()
        {
            return myData.getStr("type");
        }

        /// <summary>
        /// Runs the action for the entity that owns the feature.
        /// </summary>
        public virtual void execute(EditablePart owner)
        {
        }

        public static ActionBase create(JsonSerializer data)
        {
            if (data.getStr("type") == SystemStrings.str_createObject)
                return new CreateObjectAction(data);
            return new ActionBase(data);
        }
    }
}
