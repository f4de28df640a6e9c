// Stand-in for AntiCheat's ObscuredCheatingDetector: detection is never started here, so it never reports cheating.
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public class ObscuredCheatingDetector : MonoBehaviour
    {
        /// <summary>The largest difference between a Vector3's masked and plain copies that is not cheating.</summary>
        public float vector3Epsilon = 0.1f;

        public static ObscuredCheatingDetector Instance { get; private set; }

        /// <summary>Nothing in the stand-in starts detection, so obscured values never compare against a plain copy.</summary>
        public static bool IsRunning()
        {
            return false;
        }

        public void OnCheatingDetected()
        {
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
