using A;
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
    /// SequenceNode runs them until one succeeds.
    /// </summary>
    public static class BrainFactory
    {
        /// <summary>A walk (ms) that lasts longer is taken as arrived.</summary>
        private const int PathTimeout = 30000;

        /// <summary>How long (ms, give or take 200) a parked worker waits before it looks for work again.</summary>
        private const int ParkedPoll = 1000;

        public static readonly Str str_walk = Str.create("walk");
        public static readonly Str str_workerLoop = Str.create("workerLoop");
        private static readonly Str str_lookedAtUser = Str.create("lookedAtUser");
        private static readonly Str str_base = Str.create("base");
        private static readonly Str[] workSequences = { Str.create("play0"), Str.create("play1") };

        private static NodeRegistry myBrains;

        public static Node getBrain(Str name)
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
            // Follows the unit's path until it ends; found by name, as every brain walks.
            brains.Register(str_walk, new Selector("walk", new Node[] { new SetFollowFlagNode(true), new FixedDelay(PathTimeout, new IfAtPlaceNode()) }));
            brains.Register(SystemStrings.str_pathFollowing, new Selector("pathFollowing", new Node[] {
                new NodeReference(brains, str_walk), new RunBlackboardActions(SystemStrings.str_actionsAtPlace) }));

            // At the spot: knocks twice and waits a moment, works (the work's actions and duration), plays a random
            // animation and goes back to the default one; a worker carrying a bag pauses.
            Node doWork = new Selector("doWork", new Node[] { new SetAnimationSequence(workSequences[0]),
                new WaitForWorkComplete(), new PlayRandomAnimation(workSequences), new SignalActorNode("workDone"), new SetAnimationSequence(null) });
            Node job = new Selector("job", new Node[] {
                new IfThereIsWorkNode(), new GetWorkNode(), new DebugLogNode("worker: took work"),
                new SetBoolVariable(str_lookedAtUser, false), new NodeReference(brains, str_walk),
                new RepeatNode(new SignalActorNode("knock"), 2), new WaitForTween(250, new TweenCurve()),
                new IfThenElse(new IfWorkCancelledNode(), new NoOpNode(), doWork),
                new IfThenElse(new IsWorkResultNode(SystemStrings.str_bagResult), new CountLimit(30), new IdleNode()),
                new ReturnToBaseNode(), new NodeReference(brains, str_walk), new ParkAtBaseNode(), new SignalActorNode("parked") });
            // Parked with no work: on a base spot it turns once to face the user, then waits.
            Node lookOnce = new AlwaysSucceed(new Selector("look", new Node[] { new NegationDecorator(new BoolVarCheck(str_lookedAtUser)),
                new IfAtSpotNode(str_base), new LookAtUserNode(100), new SetBoolVariable(str_lookedAtUser, true) }));
            Node parked = new Selector("parked", new Node[] { new ParkAtBaseNode(), new NegationDecorator(new IfThereIsWorkNode()),
                lookOnce, new RandomDelay(ParkedPoll, 200, new IfThereIsWorkNode()) });
            brains.Register(str_workerLoop, new SequenceNode("workerLoop", new Node[] { job, parked }));
            // A worker first goes to its base, then runs the loop.
            brains.Register(SystemStrings.str_worker, new Selector("worker", new Node[] { new RoleCheck(SystemStrings.str_worker),
                new ReturnToBaseNode(), new NodeReference(brains, str_walk), new SetBlackboardTarget(brains, str_workerLoop) }));
            return brains;
        }
    }
}
