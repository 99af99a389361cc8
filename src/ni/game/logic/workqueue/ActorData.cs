using ni.utils.str;
namespace ni.game.logic.workqueue
{
    /// <summary>
    /// What a work means for one role.
    /// </summary>
    public class ActorData
    {
        public Str myResult;
    }
}
