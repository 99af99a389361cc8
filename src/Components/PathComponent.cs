using System;
using System.Collections.Generic;
using App.Locking;
using LevelLayers;
using UnityEngine;

namespace Components {
/// <summary>
/// A path to follow (PathFollowSystem): isFollowing, points, nextIndex (the next point), stopCheck,
/// onEnd called at the end.
/// </summary>
public class PathComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(PathComponent));
    public bool isFollowing;
    public List<Vector3> points = new List<Vector3>();
    public int nextIndex;
    public Func<bool> stopCheck;
    public ActionCallback onEnd;

    /// <summary>Clears the path and stops following it.</summary>
    public void clear() {
        points.Clear();
        nextIndex = 0;
        isFollowing = false;
    }
}
}
