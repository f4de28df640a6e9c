// Stand-in for the engine's LightProbeUsage: how a renderer is lit by light probes.
namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2
    }
}
