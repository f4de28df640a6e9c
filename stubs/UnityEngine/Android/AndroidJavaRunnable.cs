// Stand-in for the engine's AndroidJavaRunnable: code handed to Java to run; nothing runs it here.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();
}
