global using EditorBase = Components.SpotBuilder.EditorBase;

using System.Collections.Generic;

using BehaviourTree;
using LevelLayers;
using ni.events;
using ni.game.based;
using ni.game.spots;

namespace Components
{
    /// <summary>
    /// Makes and keeps the spots that show an entity's dots while it is selected (SelectionVisuals
    /// calls these). The base keeps no spots; an editor that shows dots overrides all three.
    /// </summary>
    public abstract class SpotBuilder
    {
        private static readonly FixedSizeList<Spot> ourNoSpots = new FixedSizeList<Spot>(1);

        public virtual FixedSizeList<Spot> getDotSpots()
        {
            return ourNoSpots;
        }

        public virtual void stopBlink() {}

        public virtual void addSpotForDot(EntityBase i_entity, Dot i_dot, SpotBuilder i_builder) {}

        /// <summary>
        /// Base of the editors. Also reached as plain <c>EditorBase</c> (global alias above): one
        /// class under both spellings that the code uses. Handlers run once, on destroy.
        /// </summary>
        public class EditorBase : SpotBuilder
        {
            private readonly List<HookHandler> myHandlers = new List<HookHandler>();

            public EditorBase(HookHandler i_handler = null)
            {
                if (i_handler != null)
                {
                    myHandlers.Add(i_handler);
                }
            }

            /// <summary>i_arg is not used; callers pass null.</summary>
            public void addHandler(HookHandler i_handler, object i_arg)
            {
                myHandlers.Add(i_handler);
            }

            public void destroy()
            {
                List<HookHandler> handlers = new List<HookHandler>(myHandlers);
                myHandlers.Clear();
                foreach (HookHandler handler in handlers)
                {
                    handler();
                }
            }
        }
    }

    public interface ISelectionListener
    {
        void HighlightNearestSpot(UnityEngine.Vector3 i_pos);
    }
}
