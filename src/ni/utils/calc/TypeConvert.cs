using System;
using System.Globalization;

namespace ni.utils.calc {
public static class TypeConvert {
    public static float asFloat(object value) {
        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }
}
}
