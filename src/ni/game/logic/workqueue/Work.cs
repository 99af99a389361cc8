using ni.game.logic.features;
using ni.utils.str;
using UnityEngine;
namespace ni.game.logic.workqueue
{
    /// <summary>
    /// One piece of work for one role: its feature and the spot to stand at.
    /// </summary>
    public class Work
    {
        public readonly ActorWorkFeature myActorWorkFeature;

        public readonly Str myRole;

        public readonly Vector3 mySpot;

        public Work(ActorWorkFeature feature, Str role, Vector3 spot)
        {
            myActorWorkFeature = feature;
            myRole = role;
            mySpot = spot;
        }

        public ActorData getActorData(Str role)
        {
            return myActorWorkFeature.getActorData(role);
        }
    }
}
