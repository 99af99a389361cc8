/*
 * Computes the main orthographic camera's horizontal visible edges from its position, half-height
 * and aspect, plus the top-right corner.
 */
using UnityEngine;

namespace ni.camera
{
    /// <summary>Visible area of the main (orthographic) camera in world units.</summary>
    public static class CameraUtils
    {
        public const float ASPECT_4_BY_3 = 4f / 3f;
        public const float ASPECT_16_BY_9 = 16f / 9f;

        public static float getAspect()
        {
            return Camera.main.aspect;
        }

        public static float getMaxX()
        {
            // Half-width is orthographicSize times aspect: size 5 at 16:9 gives about 8.89.
            return Camera.main.transform.position.x + Camera.main.orthographicSize * getAspect();
        }

        public static float getMinX()
        {
            return Camera.main.transform.position.x - Camera.main.orthographicSize * getAspect();
        }

        /// <summary>Right edge the screen would have at 16:9.</summary>
        public static float getMaxX16x9()
        {
            // Uses the fixed 16:9 ratio, so it differs from getMaxX on other screens.
            return Camera.main.transform.position.x + Camera.main.orthographicSize * ASPECT_16_BY_9;
        }

        public static Vector3 getRightTopPoint()
        {
            Vector3 c = Camera.main.transform.position;
            // z is fixed at 0, not the camera's z.
            return new Vector3(getMaxX(), c.y + Camera.main.orthographicSize, 0f);
        }
    }
}
