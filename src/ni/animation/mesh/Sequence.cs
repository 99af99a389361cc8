using BehaviourTree;
using ni.utils.str;

namespace ni.animation.mesh {
/// <summary>
/// A named run of frames. A sequence with cameras holds one sub-sequence per camera slot (8 slots,
/// empty ones null) and no frames of its own.
/// </summary>
public class Sequence {
    public FixedSizeList<Sequence> myCameras;
    public FixedSizeList<KeyFrame> myKeyFrames;
    public float myFPS = 30.0f;
    public Frame[] myFrames;
    /// <summary>Frame count of the source animation a composite sequence was copied from.</summary>
    public int myFramesCountForComposite;

    /// <summary>Puts every key frame of the part at this frame into result.</summary>
    public void loadKeyFrames(int frame, Str partName, FixedSizeList<KeyFrame> result) {
        if (myKeyFrames == null) {
            return;
        }
        for (int i = 0; i < myKeyFrames.size(); ++i) {
            KeyFrame keyFrame = myKeyFrames.get(i);
            if (keyFrame.myFrame == frame && keyFrame.myPartName == partName) {
                result.put(keyFrame);
            }
        }
    }

    public void removeKeyFrames(int frame) {
        if (myKeyFrames == null) {
            return;
        }
        for (int i = myKeyFrames.size() - 1; i >= 0; --i) {
            if (myKeyFrames.get(i).myFrame == frame) {
                myKeyFrames.removeAt(i);
            }
        }
    }

    /// <summary>Removes the key frames of a part (camera slots included).</summary>
    public void removePartKeyFrames(Str partName) {
        if (myCameras != null) {
            for (int i = 0; i < myCameras.size(); ++i) {
                if (myCameras.get(i) != null) {
                    myCameras.get(i).removePartKeyFrames(partName);
                }
            }
        }
        if (myKeyFrames == null) {
            return;
        }
        for (int i = myKeyFrames.size() - 1; i >= 0; --i) {
            if (myKeyFrames.get(i).myPartName == partName) {
                myKeyFrames.removeAt(i);
            }
        }
    }

    /// <summary>The latest key frame of the part at or before frame, or null.</summary>
    public KeyFrame findKeyFrame(int frame, Str partName) {
        KeyFrame found = null;
        if (myKeyFrames != null) {
            for (int i = 0; i < myKeyFrames.size(); ++i) {
                KeyFrame keyFrame = myKeyFrames.get(i);
                if (keyFrame.myPartName == partName && keyFrame.myFrame <= frame && (found == null || keyFrame.myFrame >= found.myFrame)) {
                    found = keyFrame;
                }
            }
        }
        return found;
    }

    /// <summary>Frames played in one pass: art frames, the composite source count, or past the last key.</summary>
    public int getFramesCount() {
        int count = myFrames != null ? myFrames.Length : 0;
        if (myFramesCountForComposite > count) {
            count = myFramesCountForComposite;
        }
        if (myKeyFrames != null) {
            for (int i = 0; i < myKeyFrames.size(); ++i) {
                if (myKeyFrames.get(i).myFrame >= count) {
                    count = myKeyFrames.get(i).myFrame + 1;
                }
            }
        }
        return count;
    }
}
}
