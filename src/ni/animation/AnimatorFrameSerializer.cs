using ni.serialization;

namespace ni.animation {
/// <summary>One art frame: pivot (PX, PY), size (W, H) and texture rectangle (U, V, CU, CV).</summary>
public class AnimatorFrameSerializer {
    public float PX, PY, W, H, U, V, CU, CV;

    internal void write(JsonSerializer json) {
        json.add("px", PX);
        json.add("py", PY);
        json.add("w", W);
        json.add("h", H);
        json.add("u", U);
        json.add("v", V);
        json.add("cu", CU);
        json.add("cv", CV);
    }
}
}
