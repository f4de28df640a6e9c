// Stand-in for the engine's ForceMode: how Rigidbody.AddForce turns a force into a velocity change.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }
}
