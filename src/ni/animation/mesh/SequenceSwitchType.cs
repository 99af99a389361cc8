namespace ni.animation.mesh {
/// <summary>Normal keeps a sequence that is already playing; Immediate restarts it.</summary>
public enum SequenceSwitchType { Normal, Immediate }
}
