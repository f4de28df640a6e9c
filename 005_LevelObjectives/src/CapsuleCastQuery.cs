using UnityEngine;

/// <summary>
/// One capsule cast kept by the PhysicsDebugger so it can be drawn: the capsule at its start and
/// where it stopped.
/// </summary>
public class CapsuleCastQuery : MonoBehaviour
{
	public Vector3 point1;
	public Vector3 point2;
	public float radius;
	public Vector3 direction;
	public float distance;

	private void OnDrawGizmos()
	{
		Vector3 move = direction.normalized * distance;
		PhysicsDebugger.DrawCapsuleGizmo(point1, point2, radius);
		PhysicsDebugger.DrawCapsuleGizmo(point1 + move, point2 + move, radius);
	}
}
