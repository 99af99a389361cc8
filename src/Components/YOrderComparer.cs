using System.Collections.Generic;

using LevelLayers;

namespace Components
{
    /// <summary>
    /// Orders entities from the highest Y to the lowest, so that lower entities come later in a
    /// layer and are drawn in front.
    /// </summary>
    public class YOrderComparer<T> : IComparer<T> where T : EntityBase
    {
        public int Compare(T i_a, T i_b)
        {
            float ya = i_a.getComponent<EntityObjectLink>(EntityObjectLink.Key).Y;
            float yb = i_b.getComponent<EntityObjectLink>(EntityObjectLink.Key).Y;
            return yb.CompareTo(ya);
        }
    }
}
