using BehaviourNodes;
using BehaviourNodes2;
using ControlFlowNodes;
using Events;
using ni.game.logic;
using ni.utils.str;
namespace BehaviourTree
{
    /// <summary>
    /// Builds the units' brains once and keeps them by name. Nodes keep their state in the
    /// runner's frames, so one brain serves every unit. Selector runs children until one fails;
    /// Sequence2 runs them until one succeeds.
    /// </summary>
    public static class BrainFactory
    {
        /// <summary>A walk (ms) that lasts longer is taken as arrived.</summary>
        private const int PathTimeout = 30000;

        /// <summary>How long (ms) a parked worker waits before it looks for work again.</summary>
        private const int ParkedPoll = 1000;

        private static readonly Str[] workSequences = { Str.create("work0"), Str.create("work1") };

        private static NodeRegistry myBrains;

        public static Node A(Str name)
        {
            if (myBrains == null)
            {
                myBrains = build();
            }
            return myBrains.Find(name);
        }

        private static NodeRegistry build()
        {
            NodeRegistry brains = new NodeRegistry();
            // Follows the unit's path until it ends.
            Node walk = new Selector("walk", new Node[] { new SetFollowFlagNode(true), new FixedDelay(PathTimeout, new IfAtPlaceNode()) });
            brains.Register(SystemStrings.str_pathFollowing, new Selector("pathFollowing", new Node[] {
                walk, new RunBlackboardActions(SystemStrings.str_actionsAtPlace) }));

            Node doWork = new Selector("doWork", new Node[] {
                new WaitForWorkComplete(), new PlayRandomAnimation(workSequences), new SetAnimationSequence(null) });
            Node work = new Selector("work", new Node[] {
                walk,
                new Sequence2("atWork", new Node[] { new IfWorkCancelledNode(), doWork }),
                new ReturnToBaseNode(),
                walk,
                new ParkAtBaseNode() });
            brains.Register(SystemStrings.str_worker, new Sequence2("worker", new Node[] {
                new Selector("getWork", new Node[] { new IfThereIsWorkNode(), new GetWorkNode(), work }),
                new Selector("parked", new Node[] { new ParkAtBaseNode(), new FixedDelay(ParkedPoll, new IfThereIsWorkNode()) }) }));
            return brains;
        }
    }
}
