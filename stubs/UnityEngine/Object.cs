// Stand-in for the Unity engine: the object model (objects, components, behaviours).
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        string myName = "";
        internal bool myDestroyed;

        public virtual string name { get => myName; set => myName = value; }

        /// <summary>Removes the object at once (and a GameObject's children), calling OnDestroy.</summary>
        public static void Destroy(Object obj) {
            // Unity delays the actual destruction until after the current Update loop, but this
            // stub destroys before returning.
            if (obj != null) obj.destroy();
        }


        /// <summary>
        /// T is matched only against components, so asking for GameObject yields none here, while
        /// Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            var found = new List<T>();
            foreach (GameObject go in PlayerLoop.roots()) found.AddRange(go.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal virtual void destroy() { myDestroyed = true; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.myDestroyed, bNull = (object)b == null || b.myDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public class Component : Object {
        internal GameObject myGameObject;

        public GameObject gameObject => myGameObject;
        public Transform transform => myGameObject.transform;
        public override string name { get => myGameObject.name; set => myGameObject.name = value; }

        public T GetComponent<T>() => myGameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => myGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => myGameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void destroy() {
            // Unity logs an error when asked to destroy a Transform, but this stub stays silent.
            if (myDestroyed || this is Transform) return;
            myGameObject.detach(this);
            notifyDestroy();
            myDestroyed = true;
        }

        internal virtual void notifyDestroy() { }
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>Awake, Start, Update and OnDestroy are found by name (any access) and called as Unity does.</summary>
    public class MonoBehaviour : Behaviour {
        internal bool myAwoken, myStarted;

        internal void awake() {
            if (myAwoken) return;
            myAwoken = true;
            PlayerLoop.invoke(this, "Awake");
        }

        internal override void notifyDestroy() {
            if (myAwoken) PlayerLoop.invoke(this, "OnDestroy");
        }
    }
}
