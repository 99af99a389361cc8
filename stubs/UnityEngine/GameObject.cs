// Stand-in for the Unity engine: scene objects holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        readonly List<Component> myComponents = new List<Component>();
        bool myActive = true, myDying;

        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            attach(transform);
            PlayerLoop.ourObjects.Add(this);
        }

        public bool activeSelf => myActive;
        public bool activeInHierarchy => myActive && !myDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake runs here on activation, whereas Unity also calls OnEnable on each enabled
        /// behaviour that becomes active and OnDisable when one is deactivated.
        /// </summary>
        public void SetActive(bool value) {
            myActive = value;
            if (activeInHierarchy) {
                foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>()) m.awake();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Creates the component; a MonoBehaviour's Awake runs now when the object is active.</summary>
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            attach(c);
            // Unity also calls OnEnable right after Awake when the new behaviour is enabled and
            // active; this stub does not.
            if (c is MonoBehaviour m && activeInHierarchy) m.awake();
            return c;
        }

        void attach(Component c) {
            c.myGameObject = this;
            myComponents.Add(c);
        }

        internal void detach(Component c) { myComponents.Remove(c); }

        public T GetComponent<T>() {
            foreach (Component c in myComponents) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) {
            foreach (Component c in myComponents) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() {
            var list = new List<T>();
            foreach (Component c in myComponents) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>This object's and its descendants' components of type T, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            collect(list, includeInactive);
            return list.ToArray();
        }

        void collect<T>(List<T> list, bool includeInactive) {
            if (myDestroyed || !includeInactive && !activeInHierarchy) return;
            foreach (Component c in myComponents) if (c is T t) list.Add(t);
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.collect(list, includeInactive);
        }

        internal override void destroy() {
            if (myDestroyed || myDying) return;
            myDying = true;
            foreach (Component c in myComponents.ToArray()) c.notifyDestroy();
            foreach (Transform child in transform) child.gameObject.destroy();
            transform.SetParent(null, false);
            PlayerLoop.ourObjects.Remove(this);
            forget();
        }

        /// <summary>Marks the object gone without callbacks (PlayerLoop.Reset).</summary>
        internal void forget() {
            myDestroyed = true;
            foreach (Component c in myComponents) c.myDestroyed = true;
        }
    }
}
