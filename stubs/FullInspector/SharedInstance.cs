// Stand-in for FullInspector's SharedInstance<T, TSerializer>: an asset that holds one value shared by the objects that refer to it.
namespace FullInspector
{
    public abstract class SharedInstance<T, TSerializer> : BaseScriptableObject<TSerializer>
    {
    }
}
