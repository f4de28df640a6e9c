// Stand-in for the engine's GradientAlphaKey: an alpha at a time in a Gradient.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
