using ni.animation.mesh;
using ni.utils.str;

namespace ComponentStack
{
    /// <summary>
    /// A row of the sequences panel: one sequence of the edited composite (or one camera slot of
    /// it) with the row's own track of key frames.
    /// </summary>
    public class ObjectPart
    {
        private readonly Str mySequenceName;
        private readonly Sequence myTrack = new Sequence();

        public ObjectPart(Str i_sequenceName)
        {
            mySequenceName = i_sequenceName;
        }

        public Str GetSequenceName()
        {
            return mySequenceName;
        }

        public Sequence GetSequence()
        {
            return myTrack;
        }
    }
}
