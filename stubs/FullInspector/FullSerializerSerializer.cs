// Stand-in for FullInspector's FullSerializerSerializer: names the FullSerializer format; the engine stand-in does the serializing.
namespace FullInspector
{
    public sealed class FullSerializerSerializer
    {
    }
}
