/*
 * Sends birds across the scene at random intervals. setup stores the settings and creates a parent
 * object for the bird visuals. activate schedules a job that takes a bird, places it on one edge
 * of a rectangle with a path point on the opposite edge, and reschedules itself; this continues
 * until deactivate destroys the job and the birds. Birds are reused when their object is inactive;
 * otherwise a new entity is created with a path-following brain and a speed.
 */
using ni.utils.str;
using UnityEngine;
using System.Collections.Generic;
using BehaviourTree;
using BehaviourNodes;
using ni.game.based;
using Events;
using App.Locking;
using ni.utils.math;
using ni.animation.mesh;
using A;
using ni.game.logic;
using Components;
namespace ni.game.units
{
    public class BirdsHolder
    {
        private Str myBirdAnimator;

        private Str myBirdSequence;

        private float myZ;

        /// <summary>
        /// The bounds of the random wait before each bird, passed as floats to randomNormal in
        /// activate.
        /// </summary>
        private int myMinTimeAppearance;

        private int myMaxTimeAppearance;

        private float mySpeed;

        /// <summary>
        /// Each new bird's scale is (max - min) * rndFloat() + min.
        /// </summary>
        private float myMinScale;

        private float myMaxScale;

        /// <summary>
        /// Every bird entity created, whether active or not; getBird reuses entries whose object is
        /// inactive.
        /// </summary>
        private List<EditablePart> myBirds = new List<EditablePart>();

        private BaseObject myPark;

        /// <summary>
        /// The pending invokeLater job; activate and deactivate destroy it before replacing or
        /// dropping it.
        /// </summary>
        private RunnerJob myJob;

        public void setup(Str birdAnimator, Str birdSequence, float zCoord, int minTimeAppearance, int maxTimeAppearance, float speed, float minScale, float maxScale)
        {
            myBirdAnimator = birdAnimator;
            myBirdSequence = birdSequence;
            myZ = zCoord;
            myMinTimeAppearance = minTimeAppearance;
            myMaxTimeAppearance = maxTimeAppearance;
            mySpeed = speed;
            myMinScale = minScale;
            myMaxScale = maxScale;
            // The parent object that getBird attaches each new bird animator to.
            myPark = BaseObject.createObject<BaseObject>(null, true);
            myPark.name = "BirdsHolder";
            GameContext.addObject(myPark);
        }

        public void deactivate()
        {
            if (myJob != null)
            {
                GameContext.Jobs.destroyJob(myJob);
                myJob = null;
            }
            for (int i = 0; i < myBirds.Count; i++)
            {
                EditablePart bird = myBirds[i];
                if (bird.isAlive())
                {
                    // Birds are destroyed and the list is cleared, so later calls create new
                    // entities.
                    bird.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().destroy();
                    GameContext.Entities.removeEntity(bird);
                }
            }
            myBirds.Clear();
        }

        /// <summary>
        /// Calling this again replaces any pending job, so only one bird timer is queued at a time.
        /// </summary>
        public void activate()
        {
            if (this.myJob != null)
            {
                GameContext.Jobs.destroyJob(this.myJob);
                this.myJob = null;
            }
            // The job's body ends by calling activate, which queues the next bird after a new
            // random wait.
            this.myJob = GameContext.Jobs.invokeLater(NIMathUtils.randomNormal((float)this.myMinTimeAppearance, (float)this.myMaxTimeAppearance), delegate ()
            {
                EditablePart bird = this.getBird();
                PathComponent birdBirthMoveData = bird.getComponent<PathComponent>(PathComponent.Key);
                birdBirthMoveData.clear();
                birdBirthMoveData.isFollowing = true;
                // rnd picks the edge for the path point; for example, rnd 3 targets the bottom
                // edge (y -8), and after adding 2 and wrapping 5 to 1, the bird starts on the top
                // edge (y 8).
                int rnd = NIMathUtils.rndInt() % 4;
                birdBirthMoveData.points.Add(this.getRandomPoint(rnd));
                rnd += 2;
                if (rnd > 3)
                {
                    rnd -= 4;
                }
                MeshAnimator birdAnimator = bird.getComponent<AnimationComponent>(AnimationComponent.Key).getAnimator();
                birdAnimator.setActive(true);
                birdAnimator.setSequence(this.myBirdSequence, SequenceSwitchType.Normal);
                EntityObjectLink birdView = bird.getComponent<EntityObjectLink>(EntityObjectLink.Key);
                birdView.setPosition(this.getRandomPoint(rnd));
                birdView.applyTransform();
                this.activate();
            }, "bird fly", false, 0);
        }

        /// <summary>
        /// Stored on the bird's blackboard under str_actionsAtPlace. It hides the bird's object and
        /// clears its path, and the hidden object is what lets getBird reuse the bird.
        /// </summary>
        private ActionCallback birdAtPlace(EditablePart character)
        {
            return delegate ()
            {
                character.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().setActive(false);
                character.getComponent<PathComponent>(PathComponent.Key).clear();
            };
        }

        /// <summary>
        /// Gives a point on an edge at depth myZ: 0 is x -15, 2 is x 15, 1 is y 8 and 3 is y -8,
        /// with the other coordinate taken from rndFloat; any other value gives Vector3.zero.
        /// </summary>
        private Vector3 getRandomPoint(int r)
        {
            switch (r)
            {
                case 0: return new Vector3(-15.0f, 8.0f - NIMathUtils.rndFloat() * 16.0f, this.myZ);
                case 2: return new Vector3(15.0f, 8.0f - NIMathUtils.rndFloat() * 16.0f, this.myZ);
                case 1: return new Vector3(15.0f - NIMathUtils.rndFloat() * 30.0f, 8.0f, this.myZ);
                case 3: return new Vector3(15.0f - NIMathUtils.rndFloat() * 30.0f, -8.0f, this.myZ);
            }
            return Vector3.zero;
        }

        private EditablePart getBird()
        {
            EditablePart bird = null;
            for (int i = 0; i < this.myBirds.Count; i++)
            {
                EditablePart b = this.myBirds[i];
                if (!b.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().isActive())
                {
                    bird = b;
                    break;
                }
            }
            // No free bird was found, so a new one is created with a random scale, its shadow
            // hidden, its animator placed under myPark, a movement speed and a path-following
            // brain.
            if (bird == null)
            {
                bird = EELevelObject.createEntityForAnimator(this.myBirdAnimator, this.myBirdSequence, null, SequenceSwitchType.Normal);
                this.myBirds.Add(bird);
                MeshAnimator birdAnimator = bird.getComponent<AnimationComponent>(AnimationComponent.Key).getAnimator();
                float scale = (this.myMaxScale - this.myMinScale) * NIMathUtils.rndFloat() + this.myMinScale;
                birdAnimator.TransformDataComponent.setScale(scale, scale);
                BaseObject birdShadow = birdAnimator.getShadow();
                if (birdShadow != null)
                {
                    birdShadow.setActive(false);
                }
                this.myPark.addChild(birdAnimator, default(Vector3), false);
                MovementComponent movement = bird.getComponent<MovementComponent>(MovementComponent.Key);
                if (movement == null)
                {
                    movement = bird.getComponent<MovementComponent>(GameContext.Entities.createComponent<MovementComponent>(typeof(MovementComponent)));
                }
                UnitsManager.insertBrain(bird, BrainFactory.getBrain(SystemStrings.str_pathFollowing));
                // The lambda reads mySpeed on each call, so a later setup also changes the speed
                // of existing birds.
                movement.speed = () => {
                    return this.mySpeed;
                };
            }
            else
            {
                // A reused bird gets a new path-following task instead of a second brain.
                UnitsManager.setTaskToBrain(bird, BrainFactory.getBrain(SystemStrings.str_pathFollowing));
            }
            bird.getComponent<ActionsComponent>(ActionsComponent.Key).blackboard.setValue(SystemStrings.str_actionsAtPlace, birdAtPlace(bird));
            return bird;
        }
    }
}
