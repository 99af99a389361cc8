namespace ni.animation.mesh {
/// <summary>One art frame of a sequence. Art is a blank placeholder, so a frame holds no image data.</summary>
public class Frame {
}
}
