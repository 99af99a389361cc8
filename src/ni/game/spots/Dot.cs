using UnityEngine;

using ni.utils.str;

namespace ni.game.spots
{
    /// <summary>
    /// A named point on an entity (local position and angle). Dots that share an id share one
    /// global dot (see DotComponent).
    /// </summary>
    public class Dot
    {
        /// <summary>Spot frames by type: normal dots and the hover selector of a spot shape.</summary>
        public enum DotType
        {
            normal = 0,
            hover_selector = 1
        }

        public int myId;
        public Str myOwner;
        public Str myData = Str.Empty;
        public Vector3 myPosition;
        public float myAngle;
        public bool myIsLocalDot = true;
        public bool myIsVisibleInEditor = true;
        public bool myIsLockMovingInEditor;

        /// <summary>A copy with the same id, for a clone of the dot's entity.</summary>
        public Dot copy()
        {
            return (Dot) MemberwiseClone();
        }
    }
}
