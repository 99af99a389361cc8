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
    public static readonly int cae = indexOf(typeof(PathComponent));
    public bool caf;
    public List<Vector3> cag = new List<Vector3>();
    public int a;
    public Func<bool> cai;
    public ActionCallback caj;

    /// <summary>Clears the path and stops following it.</summary>
    public void A() {
        cag.Clear();
        a = 0;
        caf = false;
    }
}
}
