using System.Collections.Generic;

using Components;
using ni.animation.mesh;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;

namespace ComponentStack
{
    /// <summary>
    /// Lists the sequences of the edited composite, one row each with its key frame count, in a text
    /// label; a list chooses the current sequence and, for a sequence with cameras, a spin control
    /// its camera and a check box all cameras.
    /// </summary>
    public class SequencesPanel
    {
        /// <summary>When set, keying and storing a frame covers every camera of a camera sequence.</summary>
        public bool showAllCameras;

        private readonly List<ObjectPart> myObjects = new List<ObjectPart>();
        private readonly EditableObject myHost;
        private readonly TextObjectTMP myLabel;
        private readonly DropDownList mySequencesList;
        private readonly NISpinControl myCameraSpinControl;
        private readonly NICheckbox myAllCamerasCheckbox;

        public SequencesPanel(EditableObject i_host)
        {
            myHost = i_host;
            myLabel = i_host.getChildByName<TextObjectTMP>("SequencesLabel");
            mySequencesList = i_host.getChildByName<DropDownList>("SequencesList");
            mySequencesList.setOnSelectItemDelegate(() => select(mySequencesList.getSelectedItemIndex(), myHost.getEditor().GetAnimator().getCameraIndex()));
            myCameraSpinControl = i_host.getChildByName<NISpinControl>("CameraSpinControl");
            myCameraSpinControl.setMaxValue(7f, true);
            myCameraSpinControl.setOnValueChangeDelegate(v => select(mySequencesList.getSelectedItemIndex(), (int) v));
            myAllCamerasCheckbox = i_host.getChildByName<NICheckbox>("AllCamerasCheckbox");
            myAllCamerasCheckbox.addListener(b =>
            {
                myHost.getEditor().ChildCallback();
                showAllCameras = myAllCamerasCheckbox.isChecked();
                Refresh();
            });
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
            List<Str> names = new List<Str>();
            for (int i = 0; animator != null && i < animator.getSequences().size(); ++i)
            {
                Str name = animator.getSequences().get(i);
                names.Add(name);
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
            mySequencesList.initialize(names);
            if (animator == null)
            {
                return;
            }
            mySequencesList.setSelectedItemIndex(names.IndexOf(animator.getCurrentSequenceName(false)));
            showCamera(animator);
        }

        /// <summary>The camera controls show only for a sequence with cameras.</summary>
        private void showCamera(MeshAnimator i_animator)
        {
            myCameraSpinControl.setValue(i_animator.getCameraIndex(), false);
            myCameraSpinControl.setActive(i_animator.getCamerasCount() > 0);
            myAllCamerasCheckbox.setActive(i_animator.getCamerasCount() > 0);
        }

        /// <summary>
        /// Makes the sequence at i_index and its camera current, from frame 0. The pose on the frame
        /// being left is stored first; nothing is stored into the new sequence until the user acts.
        /// </summary>
        private void select(int i_index, int i_camera)
        {
            MeshAnimatorEditor editor = myHost.getEditor();
            MeshAnimator animator = editor.GetAnimator();
            Str name = animator.getSequenceName(i_index);
            if (name == animator.getCurrentSequenceName(false) && i_camera == animator.getCameraIndex())
            {
                return;
            }
            editor.ChildCallback();
            editor.SetFrameIndex(-1);
            animator.setSequence(name);
            animator.setCameraIndex(i_camera);
            editor.SetFrame(0);
            Refresh();
            myHost.updateTransformProperty();
        }

        private static int keys(Sequence i_sequence)
        {
            return i_sequence != null && i_sequence.myKeyFrames != null ? i_sequence.myKeyFrames.size() : 0;
        }
    }
}
