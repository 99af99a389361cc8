using System.Collections.Generic;
using Components;
using Events;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.str;
namespace ni.game.logic.features
{
    /// <summary>
    /// Work that units of the given roles do on the object: data {"roles":[...],"result":...,
    /// "duration":seconds, "dot":name of the object's dot to stand at (optional)}.
    /// </summary>
    public class ActorWorkFeature : FeatureBase
    {
        public const string NAME = "actorWork";

        private readonly Dictionary<Str, ActorData> myRoles = new Dictionary<Str, ActorData>();

        private Str myDot;

        protected override void load(JsonSerializer data)
        {
            base.load(data);
            Str result = data.getStr("result");
            JsonSerializer.Array roles = data.getArray("roles");
            for (int i = 0; roles != null && i < roles.size(); i++)
            {
                ActorData actor = new ActorData();
                actor.myResult = result;
                myRoles[Str.create(roles.getValue(i))] = actor;
            }
            myDot = data.has("dot") ? data.getStr("dot") : null;
        }

        public ActorData getActorData(Str role)
        {
            ActorData actor;
            myRoles.TryGetValue(role, out actor);
            return actor;
        }

        /// <summary>
        /// The feature a worker of the role does at the spot: this one, over its duration.
        /// </summary>
        public FeatureBase getWorkCompletedWorkerFeature(Str role)
        {
            return myRoles.ContainsKey(role) ? this : null;
        }

        /// <summary>
        /// Queues one work per role on the target.
        /// </summary>
        public void queueWork(EditablePart target)
        {
            foreach (Str role in myRoles.Keys)
            {
                UnitWorkQueue.addWork(new Work(this, role, DotComponent.getDotPosition(target, myDot)));
            }
        }
    }
}
