using System;
using System.Globalization;

namespace ni.utils.math {
public static class NIMathUtils {
    private const float Epsilon = 0.0001f;

    public static bool zero(float v) {
        return Math.Abs(v) < Epsilon;
    }

    public static bool equal(float a, float b) {
        return Math.Abs(a - b) < Epsilon;
    }

    /// <summary>A random int from min up to, but not including, max (min when max &lt;= min).</summary>
    public static int randomNormal(int min, int max) {
        return max <= min ? min : Random.Shared.Next(min, max);
    }

    /// <summary>A random float in [min, max].</summary>
    public static float randomNormal(float min, float max) {
        return min + (max - min) * (float) Random.Shared.NextDouble();
    }

    /// <summary>A non-negative random int.</summary>
    public static int rndInt() {
        return Random.Shared.Next();
    }

    /// <summary>A random float in [0, 1).</summary>
    public static float rndFloat() {
        return (float) Random.Shared.NextDouble();
    }

    public static bool TryParse(string s, out int value) {
        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    public static float roundXdigits(float v, int digits) {
        return (float) Math.Round(v, digits);
    }
}
}
