/*
 * Turns a part entity's current state into composite key frames and stores them in sequences.
 * Create allocates a key frame and hands it to Fill, which sets part, name and frame and replaces
 * the tween parameters with one transform and one colour parameter. These are read from the link
 * and from the part object's renderer holder. AddToSequence either sends an independent copy into
 * every non-null camera slot, recursing into each slot, or replaces matching key frames in the
 * sequence's own list before appending.
 */
using BehaviourTree;
using Components;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace LevelLayers {
/// <summary>Builds composite key frames from a part entity's link (transform) and renderer (colour).</summary>
public static class KeyFrameFactory {
    public static KeyFrame Create(Str partName, EntityBase part, int frame) {
        KeyFrame keyFrame = new KeyFrame();
        Fill(keyFrame, partName, part, frame);
        return keyFrame;
    }

    /// <summary>Sets the key frame's part, frame, transform and colour anew.</summary>
    public static void Fill(KeyFrame keyFrame, Str partName, EntityBase part, int frame) {
        EntityObjectLink link = part.getComponent<EntityObjectLink>(EntityObjectLink.Key);
        BaseObject partObject = link.getObject();
        keyFrame.myPart = partObject;
        keyFrame.myPartName = partName;
        keyFrame.myFrame = frame;
        // Clearing first lets Fill reuse an existing key frame without stacking a second transform
        // and colour set.
        keyFrame.clearTweenParameters();

        KeyParameter.TransformParameter transform = new KeyParameter.TransformParameter();
        transform.X = link.X;
        transform.Y = link.Y;
        transform.Z = link.Z;
        transform.ScaleX = link.getScaleX();
        transform.ScaleY = link.getScaleY();
        transform.Angle = link.getAngle();
        transform.XZAngle = link.getAngleXZ();
        keyFrame.addTweenParameters(transform);

        Vector4 hsba = partObject.rendererHolder.getHSBA();
        Vector4 rgbt = partObject.rendererHolder.getRGBT();
        KeyParameter.ColorParameter color = new KeyParameter.ColorParameter();
        color.Hue = hsba.x;
        color.Saturation = hsba.y;
        color.Brightness = hsba.z;
        color.Alpha = hsba.w;
        color.RedTint = rgbt.x;
        color.GreenTint = rgbt.y;
        color.BlueTint = rgbt.z;
        color.Tint = rgbt.w;
        color.IsBlending = partObject.rendererHolder.IsBlending;
        keyFrame.addTweenParameters(color);
    }

    /// <summary>
    /// Appends the key frame, replacing one of the same part, frame and camera. A sequence with
    /// cameras plays and saves only its camera slots, so each slot gets a copy instead.
    /// </summary>
    public static void AddToSequence(KeyFrame keyFrame, Sequence sequence) {
        if (sequence.myCameras != null) {
            for (int camera = 0; camera < sequence.myCameras.size(); ++camera) {
                if (sequence.myCameras.get(camera) != null) {
                    // A serialize and deserialize round trip gives each camera slot its own key
                    // frame; the passed instance itself is stored nowhere in this branch.
                    JsonSerializer json = new JsonSerializer();
                    keyFrame.serialize(json);
                    AddToSequence(KeyFrame.deserialize(json), sequence.myCameras.get(camera));
                }
            }
            return;
        }
        if (sequence.myKeyFrames == null) {
            // The list is created on first use, with an initial capacity of 8.
            sequence.myKeyFrames = new FixedSizeList<KeyFrame>(8);
        }
        // Walking backwards keeps removeAt from skipping entries, so matches at positions 2 and 5
        // are both removed; matching the same instance too keeps a re-added key frame from
        // appearing twice.
        for (int i = sequence.myKeyFrames.size() - 1; i >= 0; --i) {
            KeyFrame other = sequence.myKeyFrames.get(i);
            if (other == keyFrame || other.myPartName == keyFrame.myPartName && other.myFrame == keyFrame.myFrame && other.myCamera == keyFrame.myCamera) {
                sequence.myKeyFrames.removeAt(i);
            }
        }
        // Appended at the end, so the list is kept in insertion order, not frame order.
        sequence.myKeyFrames.put(keyFrame);
    }
}
}
