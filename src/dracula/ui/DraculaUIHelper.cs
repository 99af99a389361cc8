/*
 * Static layout helpers pin logos, corner buttons and the bottom panel to the camera edges and map
 * icon names to small variants. They also run a circle effect on entities. Jobs spawn circles from
 * per-colour pools under an entity's animator, grow and fade each one, then return it to its pool.
 * myUsedCircles tracks circles out of the pool. A lazily made inactive holder parents free
 * circles, and a one-time level-unload listener sends every used circle back.
 */
using System;
using System.Collections.Generic;
using A;
using App.Locking;
using BehaviourTree;
using Components;
using LevelLayers;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using ni.game.logic;

namespace dracula.ui
{
    public static class DraculaUIHelper
    {
        /// <summary>
        /// Checked first by getCustomSmallIconName; an entry here wins over the name rule.
        /// </summary>
        private static readonly Dictionary<Str, Str> customIconsDictionary = new Dictionary<Str, Str>();

        /// <summary>
        /// Blackboard key holding an entity's repeating circle job, so a later call can find and
        /// destroy it.
        /// </summary>
        private static readonly Str str_otherCirclesRunnerJob = Str.create("otherCirclesRunnerJob");
        private static readonly Vector3 circlePosition = new Vector3(0, 0, 0.0003f);

        private static readonly Str str_resourceRed = Str.create("highlight2");
        private static readonly Str str_resourceGreen = Str.create("highlight1");
        private static readonly Str str_resourceBlue = Str.create("highlightblue");

        /// <summary>
        /// Free circles, one stack per colour; getColorByCircleName maps a circle's name back to
        /// its key.
        /// </summary>
        private static readonly ColorStackMap<Str, Stack<MeshAnimator>> myCirclesPool = new ColorStackMap<Str, Stack<MeshAnimator>>();
        /// <summary>
        /// Circles handed out and not yet freed; the level-unload listener returns all of them.
        /// </summary>
        private static readonly List<MeshAnimator> myUsedCircles = new List<MeshAnimator>();
        private static readonly Vector3 defaultCircleScale = new Vector3(1, 0.5f, 1);

        private static BaseObject myCirclesHolder;
        private static IListenerHolder myLevelUnloadedListener;
        /// <summary>
        /// Default circle count for addCirclesEffect; the repeating job runs this many minus one
        /// times.
        /// </summary>
        public const int maxCirclesCount = 100500;
        
        /// <summary>
        /// Puts the logo's centre half its bounds width right of the left edge, rounded to two
        /// decimals: left edge −8 and width 4 give −6.00.
        /// </summary>
        public static void setLogoPosition(MeshAnimatorObject logo)
        {
            if (logo != null)
            {
                Vector3 pos = logo.transform.localPosition;
                logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + logo.getBoundsSize().x / 2, 2), pos.y, pos.z);
            }
        }

        /// <summary>
        /// Uses a fixed 2.38 from the left edge instead of the bounds width.
        /// </summary>
        public static void setSmallLogoPosition(MeshAnimatorObject logo)
        {
            if (logo != null)
            {
                Vector3 pos = logo.transform.localPosition;
                logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 2.38f, 2), pos.y, pos.z);
            }
        }

        /// <summary>
        /// A negative minPartWidth selects the default (getMaxX16x9 − 8.32) × 2. The middle part is
        /// the larger of text width − 5.6 and that minimum, so text 10 wide gives 4.4 unless the
        /// minimum is larger. The panel then goes to minus half its width and the text to plus
        /// half.
        /// </summary>
        public static void setBottomPanelPositionAndSize(Multiline backgroundMultiline, TextObjectTMP infoText, float minPartWidth = -1)
        {
            if (backgroundMultiline != null && infoText != null)
            {
                if (minPartWidth < 0)
                {
                    minPartWidth = (CameraUtils.getMaxX16x9() - 8.32f) * 2;
                }
                
                float partWidth = Math.Max(infoText.getTextWidth() - 5.6f, minPartWidth);
                
                backgroundMultiline.setPartWidth(2, partWidth);
                backgroundMultiline.applyModifications();
                backgroundMultiline.transform.position = PositionHelper.setX(backgroundMultiline.transform.position, -backgroundMultiline.getWindowWidth()  / 2);
                infoText.transform.localPosition = PositionHelper.setX(infoText.transform.localPosition, backgroundMultiline.getWindowWidth() / 2);
            }
        }

        /// <summary>
        /// Both corner buttons sit 1.6 in from their screen edge, rounded to two decimals.
        /// </summary>
        public static void setLeftBottomButtonPosition(NIButtonMesh button)
        {
            if (button != null)
            {
                Vector3 pos = button.transform.localPosition;
                button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 1.6f, 2), pos.y, pos.z);
            }
        }

        public static void setRightBottomButtonPosition(NIButtonMesh button)
        {
            if (button != null)
            {
                Vector3 pos = button.transform.localPosition;
                button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 1.6f, 2), pos.y, pos.z);
            }
        }

        /// <summary>
        /// Dictionary entries win; otherwise a name starting with sourcesicolarge has that part
        /// replaced, so sourcesicolarge3 becomes sourcesico3, and any other name comes back
        /// unchanged.
        /// </summary>
        public static Str getCustomSmallIconName(Str iconName)
        {
            if (customIconsDictionary.ContainsKey(iconName))
            {
                return customIconsDictionary[iconName];
            }

            if (iconName.String.StartsWith("sourcesicolarge"))
            {
                return Str.create(iconName.String.Replace("sourcesicolarge", "sourcesico"));
            }

            
            return iconName;
        }
        
        
        /// <summary>
        /// Only the repeating job is stored on the blackboard, so an already scheduled first circle
        /// still runs.
        /// </summary>
        public static void removeCirclesEffect(EntityBase entity)
        {
            RunnerJob job = (RunnerJob) EntityUtils.getObjectFromBlackboard(entity, str_otherCirclesRunnerJob);

            if (job != null)
            {
                GameContext.Jobs.destroyJob(job);
            }
        }

        /// <summary>
        /// Any earlier repeating job on the entity is removed first. One circle runs at once and
        /// the rest follow every 800 on a repeating job, circlesCount − 1 times. With circlesCount
        /// 1 no repeating job is made or stored, and a null colour means green.
        /// </summary>
        public static void addCirclesEffect(EntityBase entity, Str circlesColor = null, int circlesCount = maxCirclesCount, bool stopOnClick = false)
        {
            if (circlesColor == null)
            {
                circlesColor = SystemStrings.str_green;
            }
            
            removeCirclesEffect(entity);

            AnimationComponent animationComponent = entity.getComponent<AnimationComponent>(AnimationComponent.Key);

            // The animator is read each time a job runs, not when the effect starts.
            RunnerJob firstJob = GameContext.Jobs.invokeLater(0, delegate { _runCircle(animationComponent.getAnimator(), circlesColor); }, "FirstCircleRunnerJob", false, 0);
           
            RunnerJob job = null;
            if (circlesCount > 1)
            {
                job = GameContext.Jobs.invokeLater(800,
                    delegate { _runCircle(animationComponent.getAnimator(), circlesColor); }, "OtherCirclesRunnerJob", true, circlesCount - 1);
                EntityUtils.setBlackboardValue(entity, str_otherCirclesRunnerJob, job);
            }

            
            
            IListenerHolder mouseClickListener = null;
            if (stopOnClick)
            {
                mouseClickListener = GameContext.EventBus.registerListener<MouseClickEvent>(delegate(MouseClickEvent evt)
                {
                    // Unlistens on the first click so the handler runs only once; a later effect
                    // on the entity is not this click's to cancel.
                    mouseClickListener.unlisten();
                    if (EntityUtils.getObjectFromBlackboard(entity, str_otherCirclesRunnerJob) == job)
                        removeCirclesEffect(entity);
                });
            }

            // The effect ends with its level, whose entities' components go back to their pools:
            // its jobs (the first circle's too, when the level goes on the frame it came) and click
            // would reach the entities that reuse them.
            IListenerHolder levelListener = null;
            levelListener = GameContext.EventBus.registerListener<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
            {
                levelListener.unlisten();
                GameContext.Jobs.destroyJob(firstJob);
                GameContext.Jobs.destroyJob(job);
                if (mouseClickListener != null)
                    mouseClickListener.unlisten();
            });
            
            // Registered once for the whole run; it frees every used circle without removing each
            // from the list, which is cleared after the loop so indices do not shift during it.
            if (myLevelUnloadedListener == null)
            {
                myLevelUnloadedListener = GameContext.EventBus.registerListener<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
                {
                    for (int i = 0; i < myUsedCircles.Count; i++)
                    {
                        freeCircle(myUsedCircles[i], false);
                    }
                    
                    myUsedCircles.Clear();
                });
            }
        }

        
        /// <summary>
        /// A pooled circle keeps its last scale and faded alpha, so both are reset before the scale
        /// tween. The alpha tween starts 2300 later through a job and frees the circle when it
        /// completes.
        /// </summary>
        private static void _runCircle(BaseObject parent, Str circlesColor)
        {
            MeshAnimator circle = getCircleFromPool(circlesColor);

            parent.addChild(circle, circlePosition);

            circle.transform.localScale = defaultCircleScale;
            circle.rendererHolder.setAlpha(1);
            circle.rendererHolder.updateShader();

            TweenRunner.run(TweenFactory.createScaleTo(circle.transform, 0.3f, 2.4f, true, 3f));
            
            Tween alphaTween = TweenFactory.createAlphaTo(circle.rendererHolder, true, 1f, 0f, 0.7f, null);
            alphaTween.setOnComplete(delegate
            {
                freeCircle(circle);
            });

            GameContext.Jobs.invokeLater(2300, delegate { TweenRunner.run(alphaTween); } , "AlphaTweenRunnerJob", false, 0);
        }

        private static MeshAnimator getCircleFromPool(Str circlesColor)
        {
            Stack<MeshAnimator> stack = getCirclesStack(circlesColor);
            // Circles pooled before a level's unload went with its objects.
            while (stack.Count > 0 && stack.Peek() == null)
                stack.Pop();

            if (stack.Count == 0)//создается новый элемент
            {
                // Named circle_ plus the colour so freeCircle can find its stack again through
                // getColorByCircleName.
                MeshAnimator circle = (MeshAnimator)AnimatorRegistry.createFromResource(getCirclesResourceName(circlesColor));
                circle.setSequence(SystemStrings.str_idle0);

                circle.name = "circle_" + circlesColor;

                circle.transform.localScale = defaultCircleScale;

                myUsedCircles.Add(circle);

                return circle;
            }

            MeshAnimator meshAnimator = stack.Pop();
            myUsedCircles.Add(meshAnimator);
            return meshAnimator;
        }

        /// <summary>
        /// Parenting to the inactive holder takes the circle out of view; removeFromUsedCirclesList
        /// is false only when the caller clears myUsedCircles itself.
        /// </summary>
        private static void freeCircle(MeshAnimator circle, bool removeFromUsedCirclesList = true)
        {
            if (myCirclesHolder == null)
            {
                myCirclesHolder = BaseObject.createObject<BaseObject>();
                myCirclesHolder.name = "CirclesHolder";
                GameContext.addObject(myCirclesHolder);

                myCirclesHolder.setActive(false);
            }

            myCirclesHolder.addChild(circle);

            getCirclesStack(getColorByCircleName(circle.name)).Push(circle);
            
            if (removeFromUsedCirclesList)
            {
                myUsedCircles.Remove(circle);
            }
        }

        /// <summary>
        /// Creates and stores an empty stack the first time a colour is requested.
        /// </summary>
        private static Stack<MeshAnimator> getCirclesStack(Str color)
        {
            Stack <MeshAnimator> stack = myCirclesPool.get(color);
            if (stack == null)
            {
                stack = new Stack<MeshAnimator>();
                myCirclesPool.add(color, stack);
            }

            return stack;
        }

        /// <summary>
        /// Red and blue have their own resources; any other colour, Str.Empty included, gets the
        /// green one.
        /// </summary>
        private static Str getCirclesResourceName(Str color)
        {
            if (color == SystemStrings.str_red)
            {
                return str_resourceRed;
            }

            if (color == SystemStrings.str_blue)
            {
                return str_resourceBlue;
            }

            return str_resourceGreen;
        }
        
        /// <summary>
        /// A name outside the three cases maps to Str.Empty, so that circle is pushed onto the
        /// Str.Empty stack.
        /// </summary>
        private static Str getColorByCircleName(string name)
        {
            switch (name)
            {
                case "circle_red" : return SystemStrings.str_red;
                case "circle_blue" : return SystemStrings.str_blue;
                case "circle_green" : return SystemStrings.str_green;
            }

            return Str.Empty;
        }
    }
}
