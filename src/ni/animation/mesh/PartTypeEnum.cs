namespace ni.animation.mesh {
/// <summary>Role of a part in a composite; every type but normal is a technical part.</summary>
public enum PartTypeEnum { normal, hotzone, pivot }
}
