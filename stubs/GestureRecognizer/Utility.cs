// Stand-in for the GestureRecognizer package's Utility: maps a gesture's screen point through a camera into the world.
using UnityEngine;

namespace GestureRecognizer
{
    public static class Utility
    {
        /// <summary>The world point under the screen point (pixels), gesturePoint.z units in front of the camera.</summary>
        public static Vector3 WorldCoordinateForGesturePoint(Camera camera, Vector3 gesturePoint)
        {
            return camera.ScreenToWorldPoint(gesturePoint);
        }
    }
}
