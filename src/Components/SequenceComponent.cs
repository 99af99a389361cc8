using App.Locking;
using LevelLayers;
using ni.animation.mesh;

namespace Components {
/// <summary>
/// Timed sequence control: updatable is updated each frame while isEnabled (TimedComponentSystem).
/// switchSequence(...) runs a sequence switch; the switch callback ends it with endSwitch().
/// </summary>
public class SequenceComponent : ComponentType {
    public static readonly int byh = indexOf(typeof(SequenceComponent));
    public bool byk;
    public TimedUpdatable byj;
    private bool mySwitching;

    /// <summary>Runs onSwitch unless a switch is already running.</summary>
    public void A(ActionCallback onSwitch, SequenceSwitchType sw) {
        if (mySwitching) return;
        mySwitching = true;
        onSwitch?.Invoke();
    }

    public void e() { mySwitching = false; }
}
}
