// Stand-in for the Spine runtime's animated object: nothing is animated or drawn.
using ni.game.based;

namespace ni.animation.mesh {
public class SpineAnimator : BaseObject {
}
}
