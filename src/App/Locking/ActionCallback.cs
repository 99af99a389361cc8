/*
 * Parameterless void callback type, used for delayed jobs and tween completion.
 */
namespace App.Locking {
public delegate void ActionCallback();
}
