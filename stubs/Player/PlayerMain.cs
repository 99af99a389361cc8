// Stand-in for the Unity player: creates the game's boot object and runs frames of 1/60 s, driven by commands on standard input.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandInPlayer {
    static class PlayerMain {
        /// <summary>
        /// Each frame advances a fixed 1/60 s, however much real time passes, unlike the Unity
        /// player, where frame time follows the clock.
        /// </summary>
        const float FrameTime = 1f / 60;
        static readonly CultureInfo ourCulture = CultureInfo.InvariantCulture;

        static void Main() {
            new GameObject("Boot").AddComponent<dracula.DraculaBootManager>();
            frames(5);
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try {
                    run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
                    Console.WriteLine("? bad command: " + line);
                }
                frames(2);
            }
        }

        static void frames(int n) {
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame(FrameTime);
        }

        static void run(string[] w) {
            switch (w[0]) {
                case "key": pressKeys(w[1]); break;
                case "hold": case "release":
                    // Key state is set by command here; Unity's Input has no setter and reads the
                    // devices.
                    foreach (KeyCode c in keyCodes(w[1])) Input.SetKeyState(c, w[0] == "hold");
                    break;
                case "click":
                    if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, ourCulture, out float x) && float.TryParse(w[2], NumberStyles.Float, ourCulture, out float y)) {
                        click(new Vector3(x, y, 0));
                    } else if (aim(name(w, 1, w.Length), out Vector3 p)) click(p);
                    break;
                case "hover":
                    if (aim(name(w, 1, w.Length), out Vector3 h)) {
                        moveMouse(h);
                        frames(1);
                    }
                    break;
                case "drag":
                    if (w.Length == 5 && float.TryParse(w[1], NumberStyles.Float, ourCulture, out float dx0) && float.TryParse(w[2], NumberStyles.Float, ourCulture, out float dy0)) {
                        drag(new Vector3(dx0, dy0, 0), new Vector3(number(w[3]), number(w[4]), 0));
                    } else if (aim(name(w, 1, w.Length - 2), out Vector3 s)) drag(s, new Vector3(number(w[w.Length - 2]), number(w[w.Length - 1]), 0));
                    break;
                case "wait": frames((int)Math.Round(number(w[1]) * 60)); break;
                case "frames": frames(int.Parse(w[1], ourCulture)); break;
                case "dump":
                    foreach (Transform t in Object.FindObjectsOfType<Transform>()) if (t.parent == null) dump(t, 0);
                    break;
                default: Console.WriteLine("? unknown command: " + w[0]); break;
            }
        }

        static float number(string s) => float.Parse(s, NumberStyles.Float, ourCulture);

        static string name(string[] w, int from, int to) {
            if (to <= from) throw new FormatException();
            return string.Join(" ", w, from, to - from);
        }

        static System.Collections.Generic.List<KeyCode> keyCodes(string keys) {
            var codes = new System.Collections.Generic.List<KeyCode>();
            foreach (string k in keys.Split('+')) {
                if (!Enum.TryParse(k, true, out KeyCode code)) {
                    Console.WriteLine("? unknown key: " + k);
                    return new System.Collections.Generic.List<KeyCode>();
                }
                codes.Add(code);
            }
            return codes;
        }

        static void pressKeys(string keys) {
            var codes = keyCodes(keys);
            foreach (KeyCode c in codes) Input.SetKeyState(c, true);
            frames(1);
            foreach (KeyCode c in codes) Input.SetKeyState(c, false);
            frames(1);
        }

        /// <summary>The centre of the last active object of that name: its collider's, a child collider's, or its position.</summary>
        static bool aim(string objectName, out Vector3 point) {
            Transform found = null;
            foreach (Transform t in Object.FindObjectsOfType<Transform>()) if (t.name == objectName) found = t;
            point = Vector3.zero;
            if (found == null) {
                Console.WriteLine("! no active object " + objectName);
                return false;
            }
            point = found.position;
            foreach (Collider c in found.GetComponentsInChildren<Collider>()) {
                if (c.enabled) {
                    point = c.bounds.center;
                    break;
                }
            }
            return true;
        }

        static void moveMouse(Vector3 world) {
            Vector3 s = Camera.main.WorldToScreenPoint(world);
            // Unity's Input.mousePosition is read-only and follows the real mouse; here it is set
            // directly.
            Input.mousePosition = new Vector3(s.x, s.y, 0);
        }

        static void click(Vector3 world) {
            moveMouse(world);
            frames(1);
            Input.SetMouseButton(0, true);
            frames(1);
            Input.SetMouseButton(0, false);
            frames(1);
        }

        static void drag(Vector3 start, Vector3 offset) {
            moveMouse(start);
            frames(1);
            Input.SetMouseButton(0, true);
            frames(1);
            for (int i = 1; i <= 5; i++) {
                moveMouse(start + offset * (i / 5f));
                frames(1);
            }
            Input.SetMouseButton(0, false);
            frames(1);
        }

        static void dump(Transform t, int depth) {
            var sb = new StringBuilder().Append(' ', depth * 2).Append(t.name);
            MonoBehaviour[] behaviours = t.gameObject.GetComponents<MonoBehaviour>();
            if (behaviours.Length > 0) sb.Append(" [").Append(string.Join(", ", Array.ConvertAll(behaviours, b => b.GetType().Name))).Append(']');
            Vector3 p = t.position;
            sb.Append(string.Format(ourCulture, " ({0:F2}, {1:F2})", Math.Round(p.x, 2) + 0.0, Math.Round(p.y, 2) + 0.0));
            string text = textOf(t.gameObject);
            if (text != null) sb.Append(" \"").Append(text).Append('"');
            Color? color = colorOf(t.gameObject);
            if (color != null && color != Color.white) sb.Append(' ').Append(color);
            Console.WriteLine(sb);
            for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) dump(t.GetChild(i), depth + 1);
        }

        /// <summary>The colour kept by a public rendererHolder field of one of the object's components (found by reflection).</summary>
        static Color? colorOf(GameObject go) {
            foreach (Component c in go.GetComponents<Component>()) {
                object holder = c.GetType().GetField("rendererHolder")?.GetValue(c);
                if (holder?.GetType().GetMethod("getColor", Type.EmptyTypes)?.Invoke(holder, null) is Color color) return color;
            }
            return null;
        }

        /// <summary>The result of a public getText() on one of the object's components (found by reflection).</summary>
        static string textOf(GameObject go) {
            foreach (Component c in go.GetComponents<Component>()) {
                MethodInfo m = c.GetType().GetMethod("getText", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (m == null || m.ReturnType != typeof(string)) continue;
                try {
                    return (string)m.Invoke(c, null);
                } catch (TargetInvocationException) {
                    return null;
                }
            }
            return null;
        }
    }
}
