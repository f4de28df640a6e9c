// Stand-in for the engine's AndroidJavaClass: a Java class whose static members do nothing here.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
