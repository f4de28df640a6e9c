// Stand-in for FullInspector's FullSerializerMetadata: the type that names FullSerializer among the loaded serializers.
namespace FullInspector.Serializers.FullSerializer
{
    public class FullSerializerMetadata
    {
    }
}
