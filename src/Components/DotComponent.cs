using System.Collections.Generic;
using UnityEngine;

using BehaviourTree;
using LevelLayers;
using ni.game.based;
using ni.game.spots;
using ni.utils.str;

namespace Components
{
    /// <summary>
    /// The dots of an entity. Dots that share an id (an entity and its clones) can share one global
    /// dot: a registered copy of position and angle. A global dot whose offset is not possible
    /// follows the registered copy whenever listeners are notified.
    /// </summary>
    public class DotComponent : ComponentType
    {
        public static readonly int Key = ComponentType.indexOf(typeof(DotComponent));

        private static readonly Dictionary<int, Dot> ourGlobalDots = new Dictionary<int, Dot>();
        private static readonly HashSet<int> ourOffsetDots = new HashSet<int>();

        private readonly DotList<Dot> myDots = new DotList<Dot>(8);

        public DotList<Dot> getDots()
        {
            return myDots;
        }

        /// <summary>A dot that comes in global (e.g. from a level file) registers its global dot.</summary>
        public void addDot(Dot i_dot)
        {
            myDots.put(i_dot);
            if (! i_dot.myIsLocalDot)
            {
                makeGlobal(i_dot);
            }
        }

        public void removeDot(Dot i_dot)
        {
            myDots.remove(i_dot);
        }

        public static bool isGlobalDot(Dot i_dot)
        {
            return ! i_dot.myIsLocalDot && ourGlobalDots.ContainsKey(i_dot.myId);
        }

        /// <summary>Registers the global dot of this id from i_dot, unless there is one.</summary>
        public static void makeGlobal(Dot i_dot)
        {
            if (! ourGlobalDots.ContainsKey(i_dot.myId))
            {
                ourGlobalDots[i_dot.myId] = new Dot { myId = i_dot.myId, myIsLocalDot = false };
                updateGlobalDot(i_dot);
            }
        }

        /// <summary>Copies i_dot's position, angle and name into the global dot of its id.</summary>
        public static void updateGlobalDot(Dot i_dot)
        {
            Dot global;
            if (ourGlobalDots.TryGetValue(i_dot.myId, out global))
            {
                global.myPosition = i_dot.myPosition;
                global.myAngle = i_dot.myAngle;
                global.myData = i_dot.myData;
            }
        }

        public static void makeLocal(Dot i_dot)
        {
            ourGlobalDots.Remove(i_dot.myId);
        }

        /// <summary>Every dot of the level with i_dot's id becomes local, with no offset possibility.</summary>
        public static void makeLocalDot(Dot i_dot)
        {
            ourOffsetDots.Remove(i_dot.myId);
            i_dot.myIsLocalDot = true;
            forEachLevelDot(d => { if (d.myId == i_dot.myId) d.myIsLocalDot = true; });
        }

        public static Dot getDot(int i_id)
        {
            Dot global;
            ourGlobalDots.TryGetValue(i_id, out global);
            return global;
        }

        public static bool isMovedGlobalDot(Dot i_dot)
        {
            Dot global = isGlobalDot(i_dot) ? getDot(i_dot.myId) : null;
            return global != null && (global.myPosition != i_dot.myPosition || ! Mathf.Approximately(global.myAngle, i_dot.myAngle));
        }

        /// <summary>Whether a global dot of this id may stay away from its global position.</summary>
        public static void setOffsetPossibilityForDot(Dot i_dot, bool i_possible)
        {
            if (i_possible)
            {
                ourOffsetDots.Add(i_dot.myId);
            }
            else
            {
                ourOffsetDots.Remove(i_dot.myId);
            }
        }

        /// <summary>Moves every global dot of the level without offset possibility to its global dot.</summary>
        public static void notifyAllListeners()
        {
            forEachLevelDot(d =>
            {
                if (isGlobalDot(d) && ! ourOffsetDots.Contains(d.myId))
                {
                    Dot global = getDot(d.myId);
                    d.myPosition = global.myPosition;
                    d.myAngle = global.myAngle;
                }
            });
        }

        public static void setVisibleInEditor(Dot i_dot)
        {
            i_dot.myIsVisibleInEditor = true;
        }

        /// <summary>A dot locked for moving shows as disabled.</summary>
        public static bool isDisabled(Dot i_dot)
        {
            return i_dot.myIsLockMovingInEditor;
        }

        /// <summary>A global dot at its global position.</summary>
        public static bool isDefault(Dot i_dot)
        {
            return isGlobalDot(i_dot) && ! isMovedGlobalDot(i_dot);
        }

        public static Dot findDot(EntityBase i_entity, Str i_name)
        {
            DotComponent dots = i_entity.getComponent<DotComponent>(Key);
            if (dots == null) return null;
            for (int i = 0; i < dots.myDots.size(); ++i)
            {
                if (dots.myDots.get(i).myData == i_name) return dots.myDots.get(i);
            }
            return null;
        }

        /// <summary>World position of the named dot; the entity's own position when there is no such dot.</summary>
        public static Vector3 getDotPosition(EntityBase i_entity, Str i_name)
        {
            Transform t = i_entity.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().transform;
            Dot dot = i_name == null ? null : findDot(i_entity, i_name);
            if (dot == null) return t.position;
            Vector3 scale = t.lossyScale;
            return t.position + new Vector3(dot.myPosition.x * scale.x, dot.myPosition.y * scale.y, dot.myPosition.z * scale.z);
        }

        private static void forEachLevelDot(System.Action<Dot> i_action)
        {
            EELevelObject level = LevelObject.getLevelObject() as EELevelObject;
            if (level == null) return;
            for (int layer = 0; layer < GameRules.getLayerCount(); ++layer)
            {
                foreach (EntityBase entity in level.getEntities(layer))
                {
                    DotComponent dots = entity.getComponent<DotComponent>(Key);
                    for (int i = 0; dots != null && i < dots.myDots.size(); ++i)
                    {
                        i_action(dots.myDots.get(i));
                    }
                }
            }
        }
    }
}
