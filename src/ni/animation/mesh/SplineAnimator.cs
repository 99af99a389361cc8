// Stand-in for spline-deformed art: nothing is deformed or drawn.
using ni.game.based;

namespace ni.animation.mesh {
public class SplineAnimator : BaseObject {
}
}
