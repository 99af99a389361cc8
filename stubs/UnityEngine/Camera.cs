// Stand-in for the Unity engine: an orthographic camera, the screen and box colliders. Nothing is drawn.
namespace UnityEngine {
    public static class Screen {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    /// <summary>Orthographic mapping: world = camera position + (screen - screen centre) * 2 * orthographicSize / Screen.height.</summary>
    public class Camera : Behaviour {
        static Camera ourMain;

        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; } = Color.black;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first camera made; one at (0, 0, -10) is created when there is none.</summary>
        public static Camera main {
            get {
                if (ourMain == null) {
                    Camera[] all = FindObjectsOfType<Camera>();
                    ourMain = all.Length > 0 ? all[0] : null;
                }
                if (ourMain == null) {
                    ourMain = new GameObject("Main Camera").AddComponent<Camera>();
                    ourMain.transform.position = new Vector3(0, 0, -10);
                }
                return ourMain;
            }
        }

        float unitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 s) {
            Vector3 c = transform.position;
            float k = unitsPerPixel;
            return new Vector3(c.x + (s.x - Screen.width / 2f) * k, c.y + (s.y - Screen.height / 2f) * k, c.z + s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w) {
            Vector3 c = transform.position;
            float k = unitsPerPixel;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w) {
            Vector3 s = WorldToScreenPoint(w);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>Axis-aligned box: centre at the transform's point for center, size scaled by lossyScale (rotation ignored).</summary>
    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds {
            get {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }
}
