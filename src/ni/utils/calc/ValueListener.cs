/*
 * Callback given the variable and its values before and after the change.
 */
namespace ni.utils.calc {
public delegate void ValueListener(CalcVarBase v, float oldValue, float newValue);
}
