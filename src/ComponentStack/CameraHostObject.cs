using System.Collections.Generic;

using ni.utils.str;

namespace ComponentStack
{
    /// <summary>Row of a sequence with cameras: one child row per camera slot (null for an empty slot).</summary>
    public class CameraHostObject : ObjectPart
    {
        private readonly List<ObjectPart> myObjects = new List<ObjectPart>();

        public CameraHostObject(Str i_sequenceName) : base(i_sequenceName)
        {
        }

        public List<ObjectPart> GetObjects()
        {
            return myObjects;
        }
    }
}
