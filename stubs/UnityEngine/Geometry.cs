// Stand-in for the Unity engine: rectangles and axis-aligned boxes.
namespace UnityEngine {
    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        /// <summary>
        /// These sort each edge pair, whereas in Unity xMin is x and xMax is x + width even for a
        /// negative width, so Unity's Contains is false for every point of such a rect.
        /// </summary>
        public float xMin => Mathf.Min(x, x + width);
        public float yMin => Mathf.Min(y, y + height);
        public float xMax => Mathf.Max(x, x + width);
        public float yMax => Mathf.Max(y, y + height);
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
        public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
        public Vector2 center => new Vector2(x + width / 2, y + height / 2);
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);

        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Contains(Vector3 p) => Contains((Vector2)p);

        public override string ToString() => "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
    }

    public struct Bounds {
        public Vector3 center;
        Vector3 myExtents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; myExtents = size * 0.5f; }

        public Vector3 size { get => myExtents * 2; set => myExtents = value * 0.5f; }
        public Vector3 min => center - myExtents;
        public Vector3 max => center + myExtents;

        public bool Contains(Vector3 p) {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        public override string ToString() => "Center: " + center + ", Extents: " + myExtents;
    }
}
