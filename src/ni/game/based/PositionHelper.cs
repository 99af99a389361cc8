/*
 * Helpers that copy a Vector3 with one coordinate replaced, move a transform along z, fetch or add
 * a component on a BaseObject, and offset a depth value.
 */
using UnityEngine;

namespace ni.game.based
{
    public static class PositionHelper
    {
        public static Vector3 withX(Vector3 v, float x)
        {
            return new Vector3(x, v.y, v.z);
        }

        /// <summary>
        /// Same result as withX. The caller's vector is not changed, because Vector3 is a value
        /// type.
        /// </summary>
        public static Vector3 setX(Vector3 v, float x)
        {
            return withX(v, x);
        }

        /// <summary>Sets the world z of t.</summary>
        public static void setZ(Transform t, float z)
        {
            // The position is copied out, changed and assigned back as a whole.
            Vector3 p = t.position;
            t.position = new Vector3(p.x, p.y, z);
        }

        public static T getOrAddComponent<T>(BaseObject o) where T : Component
        {
            T c = o.GetComponent<T>();
            // Returns the component already on the object; adds one only when none is found.
            return c != null ? c : o.gameObject.AddComponent<T>();
        }

        /// <summary>Depth of a point moved by i_offset along z.</summary>
        public static float getDepth(Vector3 v, float i_offset)
        {
            return v.z + i_offset;
        }
    }
}
