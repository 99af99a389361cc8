// Stand-in for the Unity engine: the transform hierarchy (position, rotation, scale, parent, children).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Each node stores its local position, rotation and scale, and every world value is computed
    /// on read by walking up the parent chain. SetParent moves the node between child lists and,
    /// when worldPositionStays is true, rewrites the local values so that world position, rotation
    /// and scale stay the same.
    /// </summary>
    public class Transform : Component, IEnumerable {
        Transform myParent;
        readonly List<Transform> myChildren = new List<Transform>();
        Vector3 myLocalPosition;
        Quaternion myLocalRotation = Quaternion.identity;
        Vector3 myLocalScale = Vector3.one;

        public Transform parent { get => myParent; set => SetParent(value, true); }
        public Transform root => myParent is null ? this : myParent.root;
        public int childCount => myChildren.Count;

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, myParent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            myParent?.myChildren.Remove(this);
            myParent = p;
            p?.myChildren.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                myLocalScale = p is null ? scale : divide(scale, p.lossyScale);
            }
        }

        public Transform GetChild(int index) => myChildren[index];

        /// <summary>Child by name; a path "a/b" goes down several levels.</summary>
        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.myChildren.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => myChildren.ToArray().GetEnumerator();

        public Vector3 localPosition { get => myLocalPosition; set => myLocalPosition = value; }
        public Quaternion localRotation { get => myLocalRotation; set => myLocalRotation = value; }
        public Vector3 localScale { get => myLocalScale; set => myLocalScale = value; }
        public Vector3 localEulerAngles { get => myLocalRotation.eulerAngles; set => myLocalRotation = Quaternion.Euler(value); }

        public Vector3 position {
            get => myParent is null ? myLocalPosition : myParent.TransformPoint(myLocalPosition);
            set => myLocalPosition = myParent is null ? value : myParent.InverseTransformPoint(value);
        }

        public Quaternion rotation {
            get => myParent is null ? myLocalRotation : myParent.rotation * myLocalRotation;
            set => myLocalRotation = myParent is null ? value : Quaternion.Inverse(myParent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => myParent is null ? myLocalScale : Vector3.Scale(myParent.lossyScale, myLocalScale);

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 v = myLocalPosition + myLocalRotation * Vector3.Scale(myLocalScale, p);
            return myParent is null ? v : myParent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 v = myParent is null ? p : myParent.InverseTransformPoint(p);
            return divide(Quaternion.Inverse(myLocalRotation) * (v - myLocalPosition), myLocalScale);
        }

        static Vector3 divide(Vector3 a, Vector3 b) {
            return new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);
        }
    }
}
