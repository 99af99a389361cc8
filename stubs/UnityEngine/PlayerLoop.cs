// Stand-in plumbing, not a Unity API: the scene registry and the frame loop that the player (or a test) drives.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class PlayerLoop {
        internal static readonly List<GameObject> ourObjects = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> ourMethods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>One frame: sets Time, calls Awake/Start once and Update on every active enabled MonoBehaviour,
        /// then ends the frame (key and mouse down/up edges are cleared).</summary>
        public static void RunFrame(float dt) {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject root in roots()) behaviours.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            foreach (MonoBehaviour m in behaviours) {
                if (m == null || !m.gameObject.activeInHierarchy) continue;
                m.awake();
                if (m.enabled && !m.myStarted) {
                    m.myStarted = true;
                    invoke(m, "Start");
                }
            }
            foreach (MonoBehaviour m in behaviours) {
                if (m != null && m.myStarted && m.isActiveAndEnabled) invoke(m, "Update");
            }
            Input.endFrame();
        }

        /// <summary>Forgets every object (no OnDestroy) and resets Time and Input, for tests.</summary>
        public static void Reset() {
            foreach (GameObject go in ourObjects) go.forget();
            ourObjects.Clear();
            Time.deltaTime = Time.time = 0;
            Time.frameCount = 0;
            Input.reset();
        }

        internal static List<GameObject> roots() {
            return ourObjects.FindAll(go => go.transform.parent is null);
        }

        /// <summary>Calls the named parameterless method if the behaviour's class (or a base) declares one;
        /// an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void invoke(MonoBehaviour m, string name) {
            var key = (m.GetType(), name);
            if (!ourMethods.TryGetValue(key, out MethodInfo method)) {
                for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                ourMethods[key] = method;
            }
            try {
                method?.Invoke(m, null);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
