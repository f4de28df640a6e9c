namespace FullInspector {
    /// <summary>
    /// A specialized SharedInstance which uses FullSerializerSerializer by default.
    /// </summary>
    /// <remarks>
    /// Please see the Full Inspector Reference manual for information on how to use shared
    /// instances.
    /// </remarks>
    public abstract class SharedInstance<T> : FullInspector.SharedInstance<T, FullSerializerSerializer> {
    }
}
