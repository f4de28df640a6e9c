/*
 * Reports FullSerializerMetadata as both the default and the only loaded serializer provider; the
 * list getter builds a new array on each call.
 */
using System;

namespace FullInspector.Internal {
    public class fiLoadedSerializers : fiILoadedSerializers {
        public Type DefaultSerializerProvider {
            get {
                return typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata);
            }
        }

        public Type[] AllLoadedSerializerProviders {
            get {
                return new Type[] { typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata), };
            }
        }
    }
}
