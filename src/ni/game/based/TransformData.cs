using UnityEngine;

namespace ni.game.based
{
    /// <summary>Transform settings of a BaseObject: 2D scale, and a custom z offset that only orders drawing (nothing is drawn).</summary>
    public class TransformData
    {
        private readonly Transform myTransform;

        public bool useCustomZOffset;

        public TransformData(Transform t)
        {
            myTransform = t;
        }

        /// <summary>Sets the x and y scale.</summary>
        public void setScale(float x, float y)
        {
            myTransform.localScale = new Vector3(x, y, myTransform.localScale.z);
        }

        public void setZOffset(int z)
        {
        }
    }
}
