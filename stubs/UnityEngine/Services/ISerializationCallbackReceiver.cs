// Stand-in for the engine's ISerializationCallbackReceiver: called before an object is serialized and after it is read.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
