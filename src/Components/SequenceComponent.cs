using App.Locking;
using LevelLayers;
using ni.animation.mesh;

namespace Components {
/// <summary>
/// Timed sequence control: updatable is updated each frame while isEnabled (TimedComponentSystem).
/// switchSequence(...) runs a sequence switch; the switch callback ends it with endSwitch().
/// </summary>
public class SequenceComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(SequenceComponent));
    public bool isEnabled;
    public TimedUpdatable updatable;
    private bool mySwitching;

    /// <summary>Runs onSwitch unless a switch is already running.</summary>
    public void switchSequence(ActionCallback onSwitch, SequenceSwitchType sw) {
        if (mySwitching) return;
        mySwitching = true;
        onSwitch?.Invoke();
    }

    public void endSwitch() { mySwitching = false; }
}
}
