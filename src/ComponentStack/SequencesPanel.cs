using System.Collections.Generic;

using ni.animation.mesh;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;

namespace ComponentStack
{
    /// <summary>Lists the sequences of the edited composite, one row each with its key frame count, in a text label.</summary>
    public class SequencesPanel
    {
        /// <summary>When set, keying and storing a frame covers every camera of a camera sequence.</summary>
        public bool showAllCameras;

        private readonly List<ObjectPart> myObjects = new List<ObjectPart>();
        private readonly EditableObject myHost;
        private readonly TextObjectTMP myLabel;

        public SequencesPanel(EditableObject i_host, TextObjectTMP i_label)
        {
            myHost = i_host;
            myLabel = i_label;
        }

        public List<ObjectPart> GetObjects()
        {
            return myObjects;
        }

        public void Clear()
        {
            myObjects.Clear();
            myLabel.setTextAsIs(string.Empty);
        }

        public void Refresh()
        {
            myObjects.Clear();
            MeshAnimator animator = myHost.getEditor().GetAnimator();
            string text = string.Empty;
            for (int i = 0; animator != null && i < animator.getSequences().size(); ++i)
            {
                Str name = animator.getSequences().get(i);
                Sequence sequence = animator.getSequence(name);
                if (sequence.myCameras == null)
                {
                    myObjects.Add(new ObjectPart(name));
                    text += name + " " + keys(sequence) + " | ";
                    continue;
                }
                CameraHostObject host = new CameraHostObject(name);
                int count = keys(sequence);
                for (int camera = 0; camera < sequence.myCameras.size(); ++camera)
                {
                    count += keys(sequence.myCameras.get(camera));
                    host.GetObjects().Add(sequence.myCameras.get(camera) != null ? new ObjectPart(Str.create(name + "/" + camera)) : null);
                }
                myObjects.Add(host);
                text += name + " (cameras) " + count + " | ";
            }
            myLabel.setTextAsIs(text);
        }

        private static int keys(Sequence i_sequence)
        {
            return i_sequence != null && i_sequence.myKeyFrames != null ? i_sequence.myKeyFrames.size() : 0;
        }
    }
}
