using UnityEngine;

using ni.animation;
using ni.animation.mesh;
using ni.utils.str;

namespace ni.game.based
{
    /// <summary>Holder of one MeshAnimator made from an animation resource.</summary>
    public class MeshAnimatorObject : BaseObject
    {
        public MeshAnimator myMeshAnimator;

        /// <summary>Replaces the animator with one made from the resource name (none if it is missing).</summary>
        public void setMesh(Str name)
        {
            if (myMeshAnimator != null)
            {
                myMeshAnimator.destroy();
            }
            myMeshAnimator = AnimatorRegistry.createFromResource(name) as MeshAnimator;
            if (myMeshAnimator != null)
            {
                addChild(myMeshAnimator, Vector3.zero);
            }
        }

        public void setFrame(int frame)
        {
            if (myMeshAnimator != null)
            {
                myMeshAnimator.setFrame(frame);
            }
        }
    }
}
