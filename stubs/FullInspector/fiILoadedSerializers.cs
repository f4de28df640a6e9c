// Stand-in for FullInspector's fiILoadedSerializers: which serializers the project has and which is the default.
using System;

namespace FullInspector.Internal
{
    public interface fiILoadedSerializers
    {
        Type DefaultSerializerProvider { get; }

        Type[] AllLoadedSerializerProviders { get; }
    }
}
