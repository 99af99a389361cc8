using System.Collections.Generic;
using App.Locking;
using BehaviourTree;
using LevelLayers;
using ni.game.based;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;

namespace ni.animation.mesh {
/// <summary>
/// An animated scene object: named sequences of frames (optionally per camera) played at their fps.
/// In composite mode it also holds parts (child animators) posed by the current sequence's key frames.
/// Built by AnimatorRegistry.createFromResource.
/// </summary>
public class MeshAnimator : BaseObject {
    private readonly FixedSizeList<Str> mySequenceNames = new FixedSizeList<Str>(8);
    private readonly Dictionary<Str, Sequence> mySequences = new Dictionary<Str, Sequence>();
    private readonly List<SequencePart> myParts = new List<SequencePart>();
    private int myCurrent;
    private int myFrame;
    private int myCamera;
    private float myTime;
    private float myFPSOverride;
    private bool myPlaying = true;
    private bool myComposite;
    private ActionCallback myEndHook;
    private EntityBase myEntity;
    private BaseObject myShadow;

    private void Update() {
        if (!myPlaying || mySequenceNames.size() == 0) {
            return;
        }
        Sequence sequence = getCurrentSequence();
        float fps = myFPSOverride > 0.0f ? myFPSOverride : sequence.myFPS;
        int count = sequence.getFramesCount();
        if (fps <= 0.0f || count == 0) {
            return;
        }
        myTime += Time.deltaTime;
        int frame = myFrame;
        while (myTime >= 1.0f / fps) {
            myTime -= 1.0f / fps;
            if (++frame >= count) {
                frame = 0;
                ActionCallback hook = myEndHook;
                myEndHook = null;
                if (hook != null) {
                    hook();
                }
            }
        }
        if (frame != myFrame) {
            setFrame(frame);
        }
    }

    // ------------------------------ sequences ------------------------------

    public FixedSizeList<Str> getSequences() {
        return mySequenceNames;
    }

    public Sequence getSequence(Str name) {
        Sequence sequence;
        return name != null && mySequences.TryGetValue(name, out sequence) ? sequence : null;
    }

    public Str getSequenceName(int index) {
        return index >= 0 && index < mySequenceNames.size() ? mySequenceNames.get(index) : Str.Empty;
    }

    /// <summary>Index of idle0 when present, else of the first sequence.</summary>
    public int getDefaultSequence() {
        int index = indexOf(SystemStrings.str_idle0);
        return index < 0 ? 0 : index;
    }

    /// <summary>With withCamera, a sequence that has cameras is named "sequence/camera".</summary>
    public Str getCurrentSequenceName(bool withCamera) {
        Str name = getSequenceName(myCurrent);
        Sequence sequence = getSequence(name);
        if (withCamera && sequence != null && sequence.myCameras != null) {
            return Str.create(name.String + "/" + myCamera);
        }
        return name;
    }

    /// <summary>The playing sequence: the current camera's slot when it has one, else the sequence itself.</summary>
    public Sequence getCurrentSequence() {
        Sequence sequence = getSequence(getSequenceName(myCurrent));
        if (sequence != null && sequence.myCameras != null && myCamera < sequence.myCameras.size() && sequence.myCameras.get(myCamera) != null) {
            return sequence.myCameras.get(myCamera);
        }
        return sequence;
    }

    public void setSequence(Str name) {
        setSequence(name, SequenceSwitchType.Normal);
    }

    public void setSequence(Str name, SequenceSwitchType switchType) {
        setSequence(indexOf(name), switchType);
    }

    /// <summary>
    /// Starts the sequence from frame 0. Normal leaves the current sequence playing on; an unknown
    /// index is ignored.
    /// </summary>
    public void setSequence(int index, SequenceSwitchType switchType) {
        if (index < 0 || index >= mySequenceNames.size() || index == myCurrent && switchType == SequenceSwitchType.Normal) {
            return;
        }
        myCurrent = index;
        myTime = 0.0f;
        setFrame(0);
    }

    public void setEndAnimationHook(ActionCallback hook) {
        myEndHook = hook;
    }

    /// <summary>Shows the frame; in composite mode poses every part from the key frames.</summary>
    public void setFrame(int frame) {
        myFrame = frame;
        layout();
    }

    public int getFrame() {
        return myFrame;
    }

    public void setPlaying(bool playing) {
        myPlaying = playing;
    }

    /// <summary>Plays at this rate instead of the sequence's own.</summary>
    public void setFPS(float fps) {
        myFPSOverride = fps;
    }

    private int indexOf(Str name) {
        for (int i = 0; i < mySequenceNames.size(); ++i) {
            if (mySequenceNames.get(i) == name) {
                return i;
            }
        }
        return -1;
    }

    // ------------------------------ cameras ------------------------------

    public int getCamerasCount() {
        Sequence sequence = getSequence(getSequenceName(myCurrent));
        int count = 0;
        for (int i = 0; sequence != null && sequence.myCameras != null && i < sequence.myCameras.size(); ++i) {
            if (sequence.myCameras.get(i) != null) {
                ++count;
            }
        }
        return count;
    }

    public int getCameraIndex() {
        return myCamera;
    }

    public void setCameraIndex(int index) {
        myCamera = index;
        layout();
    }

    // ------------------------------ parts ------------------------------

    public List<SequencePart> getParts() {
        return myParts;
    }

    public SequencePart getPart(Str name) {
        for (int i = 0; i < myParts.Count; ++i) {
            if (myParts[i].mySequenceName == name) {
                return myParts[i];
            }
        }
        return null;
    }

    public void addPart(Str name, MeshAnimator part, Vector3 position, PartTypeEnum type, bool independent) {
        addChild(part);
        part.transform.localPosition = position;
        part.PartType = type;
        myParts.Add(new SequencePart { mySequencePart = part, mySequenceName = name, myIndependent = independent });
    }

    /// <summary>Drops the part and its key frames from every sequence.</summary>
    public void removePart(BaseObject part) {
        for (int i = myParts.Count - 1; i >= 0; --i) {
            if (myParts[i].mySequencePart == part) {
                foreach (Sequence sequence in mySequences.Values) {
                    sequence.removePartKeyFrames(myParts[i].mySequenceName);
                }
                myParts.RemoveAt(i);
            }
        }
    }

    /// <summary>In composite mode, poses the parts for the current sequence, camera and frame.</summary>
    public void layout() {
        Sequence sequence = getCurrentSequence();
        if (!myComposite || sequence == null) {
            return;
        }
        for (int i = 0; i < myParts.Count; ++i) {
            KeyFrame keyFrame = sequence.findKeyFrame(myFrame, myParts[i].mySequenceName);
            if (keyFrame != null) {
                keyFrame.apply(myParts[i].mySequencePart);
            }
        }
    }

    public BaseObject getShadow() {
        return myShadow;
    }

    public void setShadow(BaseObject shadow) {
        myShadow = shadow;
    }

    public EntityBase getEntity() {
        return myEntity;
    }

    public void setEntity(EntityBase entity) {
        myEntity = entity;
    }

    // ------------------------------ editing ------------------------------

    public void _sys_setComposite(bool composite) {
        myComposite = composite;
    }

    /// <summary>Adds the sequence, or replaces the one of that name.</summary>
    public void _sys_addSequence(Str name, Sequence sequence) {
        if (!mySequences.ContainsKey(name)) {
            mySequenceNames.put(name);
        }
        mySequences[name] = sequence;
    }

    public void _sys_removeSequence(Str name) {
        int index = indexOf(name);
        if (index < 0) {
            return;
        }
        mySequenceNames.removeAt(index);
        mySequences.Remove(name);
        if (myCurrent >= index && myCurrent > 0) {
            --myCurrent;
        }
    }

    /// <summary>Orders the sequence's key frames by frame after an edit.</summary>
    public void _resetKeyFrames(Sequence sequence) {
        if (sequence.myKeyFrames != null) {
            sequence.myKeyFrames.sort(Comparer<KeyFrame>.Create((first, second) => first.myFrame.CompareTo(second.myFrame)));
        }
    }
}
}
