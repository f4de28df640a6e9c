// Stand-in for the engine's AudioSettings: the DSP clock runs with unscaled frame time.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static double dspTime
        {
            get { return Time.unscaledTime; }
        }

        public static int outputSampleRate
        {
            get { return 44100; }
        }
    }
}
