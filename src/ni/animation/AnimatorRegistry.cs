using System;
using System.Collections.Generic;
using BehaviourTree;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.animation {
/// <summary>
/// The animations known by name (the objects of the files under the Animation folder, plus those
/// registered in memory), and the factory that builds a MeshAnimator from one.
/// </summary>
public static class AnimatorRegistry {
    private static readonly Dictionary<string, JsonSerializer> ourObjects = new Dictionary<string, JsonSerializer>(StringComparer.OrdinalIgnoreCase);

    public static BaseObject createFromResource(Str name) {
        return createFromResource(name, false, false, false);
    }

    /// <summary>
    /// Builds the animator of that name; an unknown name gives one empty idle0 sequence (blank art).
    /// An editing animator does not play by itself. The last two flags are kept for the callers:
    /// loading here is always synchronous and uncached.
    /// </summary>
    public static BaseObject createFromResource(Str name, bool editing, bool async, bool cached) {
        MeshAnimator animator = BaseObject.createObject<MeshAnimator>();
        animator.name = name.String;
        JsonSerializer json = getJson(name);
        if (json == null) {
            animator._sys_addSequence(SystemStrings.str_idle0, new Sequence() { myFrames = new Frame[] { new Frame() } });
        } else {
            load(animator, json, editing);
        }
        animator.setPlaying(!editing);
        animator.setSequence(animator.getDefaultSequence(), SequenceSwitchType.Immediate);
        return animator;
    }

    /// <summary>The object node of that animation, or null.</summary>
    public static JsonSerializer getJson(Str name) {
        AnimatorImporter.importOnce();
        JsonSerializer json;
        return ourObjects.TryGetValue(name.String, out json) ? json : null;
    }

    public static string getCategory(Str name) {
        JsonSerializer json = getJson(name);
        return json != null ? json.getString("category", "") : null;
    }

    /// <summary>Makes an object node known under its "name"; the other arguments are kept for the callers.</summary>
    public static void registerNewObject(JsonSerializer json, object arg, bool flag) {
        ourObjects[json.getString("name", "")] = json;
    }

    /// <summary>Names of every known animation, sorted.</summary>
    public static List<Str> getNames() {
        AnimatorImporter.importOnce();
        List<Str> names = new List<Str>();
        foreach (string name in ourObjects.Keys) names.Add(Str.create(name));
        names.Sort((first, second) => string.CompareOrdinal(first.String, second.String));
        return names;
    }

    internal static void clear() {
        ourObjects.Clear();
    }

    private static void load(MeshAnimator animator, JsonSerializer json, bool editing) {
        JsonSerializer.Array sequences = json.getArray("sequences");
        for (int i = 0; sequences != null && i < sequences.size(); ++i) {
            JsonSerializer item = sequences.getItem(i);
            Sequence sequence = readSequence(item);
            string name = item.getString("name", "");
            int slash = name.IndexOf('/');
            if (slash < 0) {
                animator._sys_addSequence(Str.create(name), sequence);
                continue;
            }
            // "sequence/camera" fills a camera slot of the sequence.
            Str parentName = Str.create(name.Substring(0, slash));
            Sequence parent = animator.getSequence(parentName);
            if (parent == null) {
                parent = new Sequence() { myCameras = new FixedSizeList<Sequence>(8) };
                for (int camera = 0; camera < 8; ++camera) {
                    parent.myCameras.Set(camera, null);
                }
                animator._sys_addSequence(parentName, parent);
            }
            parent.myCameras.Set(int.Parse(name.Substring(slash + 1)), sequence);
        }

        JsonSerializer.Array parts = json.getArray("parts");
        for (int i = 0; parts != null && i < parts.size(); ++i) {
            JsonSerializer item = parts.getItem(i);
            MeshAnimator part = (MeshAnimator)createFromResource(Str.create(item.getString("file", "")), editing, false, false);
            PartTypeEnum type = (PartTypeEnum)Enum.Parse(typeof(PartTypeEnum), item.getString("type", "normal"));
            animator.addPart(Str.create(item.getString("name", "")), part, Vector3.zero, type, true);
        }

        animator._sys_setComposite(json.getBool("composite", false));
        if (json.getBool("shadow", false)) {
            BaseObject shadow = BaseObject.createObject<BaseObject>();
            shadow.name = "shadow";
            animator.addChild(shadow);
            animator.setShadow(shadow);
        }
    }

    private static Sequence readSequence(JsonSerializer json) {
        Sequence sequence = new Sequence();
        sequence.myFPS = json.getFloat("fps", 30.0f);
        sequence.myFramesCountForComposite = json.getInt("compositeFrames", 0);
        JsonSerializer.Array frames = json.getArray("frames");
        sequence.myFrames = new Frame[frames != null ? frames.size() : 0];
        for (int i = 0; i < sequence.myFrames.Length; ++i) {
            sequence.myFrames[i] = new Frame();
        }
        JsonSerializer.Array keyFrames = json.getArray("keyframes");
        if (keyFrames != null) {
            sequence.myKeyFrames = new FixedSizeList<KeyFrame>(keyFrames.size());
            for (int i = 0; i < keyFrames.size(); ++i) {
                sequence.myKeyFrames.put(KeyFrame.deserialize(keyFrames.getItem(i)));
            }
        }
        return sequence;
    }
}
}
