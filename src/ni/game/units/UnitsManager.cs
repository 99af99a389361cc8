/*
 * Wires units into each loaded level and moves them. On level load, setupLevel walks every entity
 * of every layer. Objects whose animator descriptor has the actor-work feature get a click that
 * queues work. Entities whose level data names a brain get a role, a worker base and an actor that
 * runs a behaviour tree. A bird holder starts when the level has bird data. On unload the unit
 * work queue is cleared and the birds are deactivated. Later, setTaskToBrain swaps a brain, and
 * units move by receiving a one-point path.
 */
using A;
using BehaviourTree;
using Components;
using Events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
namespace ni.game.units
{
    /// <summary>
    /// Gives units their brains and sends them along paths.
    /// </summary>
    public static class UnitsManager
    {
        /// <summary>Path units per 1/60 s of a unit that has no speed of its own.</summary>
        private const float UnitSpeed = 0.05f;

        /// <summary>
        /// Created once and reused for every descriptor feature lookup.
        /// </summary>
        private static readonly Str str_actorWork = Str.create(ActorWorkFeature.NAME);

        /// <summary>
        /// Birds of the current level; null when none fly, so unload only deactivates what load
        /// started.
        /// </summary>
        private static BirdsHolder myBirds;

        /// <summary>
        /// Joins the units to the levels: a loaded level's units get their brains, its objects
        /// with work queue it on a click, and its birds fly; leaving the level drops them.
        /// </summary>
        public static void init()
        {
            // A level object that is not an EELevelObject arrives as null and setupLevel ignores
            // it.
            GameContext.EventBus.registerListener<LevelLoadedEvent>(evt => setupLevel(evt.levelObject as EELevelObject));
            GameContext.EventBus.registerListener<LevelUnLoadedEvent>(evt => {
                // Clearing on unload drops work that was queued for the old level's entities.
                UnitWorkQueue.clear();
                if (myBirds != null)
                {
                    myBirds.deactivate();
                    myBirds = null;
                }
            });
        }

        private static void setupLevel(EELevelObject level)
        {
            // The level editor's reloads (undo, redo, other levels) start no units or birds.
            if (level == null || GameContext.isEditMode())
            {
                return;
            }
            for (int layer = 0; layer < GameRules.getLayerCount(); layer++)
            {
                foreach (EditablePart e in level.getEntities(layer))
                {
                    setupEntity(level, e);
                }
            }
            JsonSerializer birds = level.getBirdsData();
            if (birds != null)
            {
                myBirds = new BirdsHolder();
                // Missing keys fall back to the defaults given here: z 0, times 1000 to 2000,
                // speed 0.1 and scale 1 to 1.
                myBirds.setup(birds.getStr("animator"), birds.getStr("sequence"), birds.getFloat("z", 0f), birds.getInt("minTime", 1000),
                    birds.getInt("maxTime", 2000), birds.getFloat("speed", 0.1f), birds.getFloat("minScale", 1f), birds.getFloat("maxScale", 1f));
                myBirds.activate();
            }
        }

        private static void setupEntity(EELevelObject level, EditablePart e)
        {
            AnimationComponent anim = e.getComponent<AnimationComponent>(AnimationComponent.Key);
            // The descriptor is found by the animator's name; an entity without animation gets no
            // work feature.
            GameObjectDescriptor descriptor = anim == null ? null : GameContext.Descriptions.getGameObjectDescriptor(anim.getAnimator().getName());
            ActorWorkFeature work = descriptor == null ? null : descriptor.getFeature(str_actorWork) as ActorWorkFeature;
            if (work != null)
            {
                BaseObject view = e.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject();
                view.addCollider(null);
                view.setLBClickListener(() => {
                    // Edit mode is checked at click time, not at setup, because it can change
                    // after the level loaded.
                    if (!GameContext.isEditMode()) work.queueWork(e);
                });
            }
            JsonSerializer data = level.getEntityData(e);
            // Only entities whose level data has a brain key become units; the others stop here
            // after the click setup.
            if (data == null || !data.has("brain"))
            {
                return;
            }
            e.getComponent<RoleComponent>(GameContext.Entities.createComponent<RoleComponent>(typeof(RoleComponent))).role = new Role(data.getStr("role"));
            WorkerBase workerBase = new WorkerBase();
            // findByName gives null when no entity has that name, and sendCharacterToBase then
            // ignores the base.
            workerBase.myWorkerBaseEntity = findByName(level, data.getStr("workerBase"));
            // An absent workerDot leaves the dot null.
            workerBase.myDot = data.getString("workerDot", null);
            e.getComponent<WorkerComponent>(GameContext.Entities.createComponent<WorkerComponent>(typeof(WorkerComponent))).workerBase = workerBase;
            insertBrain(e, BrainFactory.getBrain(data.getStr("brain")));
        }

        private static EditablePart findByName(EELevelObject level, Str name)
        {
            for (int layer = 0; layer < GameRules.getLayerCount(); layer++)
            {
                foreach (EditablePart e in level.getEntities(layer))
                {
                    // The first entity with the name wins, searched layer by layer in order.
                    if (e.getComponent<NameComponent>(NameComponent.Key).getName() == name) return e;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the unit an actor that ticks the brain; the actor is a child of the unit's view,
        /// so a hidden unit's brain pauses with it.
        /// </summary>
        public static void insertBrain(EditablePart e, Node brain)
        {
            e.getComponent<UnitComponent>(GameContext.Entities.createComponent<UnitComponent>(typeof(UnitComponent))).useGameTime = true;
            e.getComponent<PathComponent>(GameContext.Entities.createComponent<PathComponent>(typeof(PathComponent)));
            e.getComponent<RotationComponent>(GameContext.Entities.createComponent<RotationComponent>(typeof(RotationComponent)));
            e.getComponent<SequenceComponent>(GameContext.Entities.createComponent<SequenceComponent>(typeof(SequenceComponent)));
            MovementComponent movement = e.getComponent<MovementComponent>(GameContext.Entities.createComponent<MovementComponent>(typeof(MovementComponent)));
            // A speed set earlier is kept; otherwise the unit moves 0.05 path units per 1/60 s.
            if (movement.speed == null)
            {
                movement.speed = () => UnitSpeed;
            }
            ActorComponent link = e.getComponent<ActorComponent>(GameContext.Entities.createComponent<ActorComponent>(typeof(ActorComponent)));
            Actor actor = BaseObject.createObject<Actor>(null, true);
            actor.name = "brain";
            ActionsComponent actions = e.getComponent<ActionsComponent>(ActionsComponent.Key);
            // The runner shares the entity's existing actions blackboard when there is one, so
            // both read the same values; otherwise it gets its own new one.
            actor.runner = new TreeRunner(e, actions != null ? actions.blackboard : new Blackboard());
            actor.runner.SetRootNode(brain);
            // A brain's signal plays the sound of that name.
            actor.runner.SetSignalHandler(signal => GameContext.sound.play(signal, false, 0, false));
            EntityObjectLink view = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            // Without a view, the actor is added to the game directly and is not tied to any
            // view's visibility.
            if (view != null && view.getObject() != null)
            {
                view.getObject().addChild(actor);
            }
            else
            {
                GameContext.addObject(actor);
            }
            // The link is filled only after the actor has been attached.
            link.actor = actor;
            link.isEnabled = true;
        }

        /// <summary>
        /// Restarts the unit's brain with a new root.
        /// </summary>
        public static void setTaskToBrain(EditablePart e, Node brain)
        {
            // Works only for a unit that went through insertBrain, since the runner comes from its
            // ActorComponent.
            TreeRunner runner = e.getComponent<ActorComponent>(ActorComponent.Key).actor.runner;
            // Reset comes before the new root, so the tree starts over instead of resuming the old
            // run.
            runner.Reset();
            runner.SetRootNode(brain);
        }

        public static void sendCharacterToBase(EditablePart character, EditablePart baseEntity, Str dot)
        {
            // Without a base the call does nothing.
            if (baseEntity != null)
            {
                moveCharacterTo(character, DotComponent.getDotPosition(baseEntity, dot));
            }
        }

        /// <summary>
        /// Sets a one-point path to the position and starts following it.
        /// </summary>
        public static void moveCharacterTo(EditablePart character, Vector3 position)
        {
            PathComponent path = character.getComponent<PathComponent>(PathComponent.Key);
            // Clearing first drops any remaining points, so the unit heads straight to the new
            // position.
            path.clear();
            path.points.Add(position);
            path.isFollowing = true;
        }
    }
}
