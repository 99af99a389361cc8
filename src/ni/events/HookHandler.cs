/*
 * Parameterless callback; BaseObject runs these as destroy handlers on release.
 */
namespace ni.events {
public delegate void HookHandler();
}
