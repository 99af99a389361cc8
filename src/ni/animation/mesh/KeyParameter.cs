/*
 * Holds the pose values a key frame sets on a part, in two kinds chosen by the JSON "type".
 * deserialize creates the instance, then that instance's read fills its fields, each taking a
 * default when its key is missing. serialize writes the same short keys back, so the two forms
 * round-trip. apply copies the values onto the part's transform or its renderer.
 */
using ni.game.based;
using ni.serialization;
using UnityEngine;

namespace ni.animation.mesh {
/// <summary>A tweened value set of a key frame: the part's transform or its colour.</summary>
public abstract class KeyParameter {
    public abstract void serialize(JsonSerializer json);

    /// <summary>Sets the parameter on the part's scene object.</summary>
    public virtual void apply(BaseObject part) {
    }

    public static KeyParameter deserialize(JsonSerializer json) {
        // Only the exact string "color" picks the colour kind. For example, {"type":"transform"},
        // {"type":"other"} and {} all give a TransformParameter.
        KeyParameter parameter = json.getString("type", "") == "color" ? new ColorParameter() : new TransformParameter();
        parameter.read(json);
        return parameter;
    }

    protected abstract void read(JsonSerializer json);

    public class TransformParameter : KeyParameter {
        public float X, Y, Z;
        /// <summary>
        /// Scale defaults to 1 both here and in read, so a parameter with no "sx" or "sy" leaves
        /// the part unscaled.
        /// </summary>
        public float ScaleX = 1.0f, ScaleY = 1.0f;
        /// <summary>Rotation around z and around y, in degrees.</summary>
        public float Angle, XZAngle;

        public override void serialize(JsonSerializer json) {
            json.add("type", "transform");
            json.add("x", X);
            json.add("y", Y);
            json.add("z", Z);
            json.add("sx", ScaleX);
            json.add("sy", ScaleY);
            json.add("a", Angle);
            json.add("xz", XZAngle);
        }

        /// <summary>
        /// Missing keys fall back to the identity pose: position and both angles 0, scale 1.
        /// </summary>
        protected override void read(JsonSerializer json) {
            X = json.getFloat("x", 0.0f);
            Y = json.getFloat("y", 0.0f);
            Z = json.getFloat("z", 0.0f);
            ScaleX = json.getFloat("sx", 1.0f);
            ScaleY = json.getFloat("sy", 1.0f);
            Angle = json.getFloat("a", 0.0f);
            XZAngle = json.getFloat("xz", 0.0f);
        }

        public override void apply(BaseObject part) {
            // All values are local, relative to the part's parent, and the z scale is always set
            // to 1.
            part.transform.localPosition = new Vector3(X, Y, Z);
            part.transform.localScale = new Vector3(ScaleX, ScaleY, 1.0f);
            // XZAngle turns around the y axis and Angle around z, while x stays 0. For example,
            // Angle 90 with XZAngle 0 gives euler angles (0, 0, 90).
            part.transform.localEulerAngles = new Vector3(0.0f, XZAngle, Angle);
        }
    }

    public class ColorParameter : KeyParameter {
        /// <summary>
        /// Alpha defaults to 1 (opaque), while every other colour value defaults to 0.
        /// </summary>
        public float Hue, Saturation, Brightness, Alpha = 1.0f;
        public float RedTint, GreenTint, BlueTint, Tint;
        public bool IsBlending;

        public override void serialize(JsonSerializer json) {
            json.add("type", "color");
            json.add("h", Hue);
            json.add("s", Saturation);
            json.add("b", Brightness);
            json.add("a", Alpha);
            json.add("rt", RedTint);
            json.add("gt", GreenTint);
            json.add("bt", BlueTint);
            json.add("t", Tint);
            json.add("blend", IsBlending);
        }

        protected override void read(JsonSerializer json) {
            Hue = json.getFloat("h", 0.0f);
            Saturation = json.getFloat("s", 0.0f);
            Brightness = json.getFloat("b", 0.0f);
            Alpha = json.getFloat("a", 1.0f);
            RedTint = json.getFloat("rt", 0.0f);
            GreenTint = json.getFloat("gt", 0.0f);
            BlueTint = json.getFloat("bt", 0.0f);
            Tint = json.getFloat("t", 0.0f);
            IsBlending = json.getBool("blend", false);
        }

        public override void apply(BaseObject part) {
            // updateShader is called once, after all four renderer values have been set.
            part.rendererHolder.setHSB(Hue, Saturation, Brightness);
            part.rendererHolder.setAlpha(Alpha);
            part.rendererHolder.setRGBT(new Vector4(RedTint, GreenTint, BlueTint, Tint));
            part.rendererHolder.IsBlending = IsBlending;
            part.rendererHolder.updateShader();
        }
    }
}
}
