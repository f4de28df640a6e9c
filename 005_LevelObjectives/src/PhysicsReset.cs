/*
 * Records the local position and rotation of every child rigidbody at Start, including those on
 * inactive objects. On disable it restores those poses, zeroes their velocities and puts the
 * bodies to sleep. Re-enabling therefore starts their physics from the recorded pose.
 */
using UnityEngine;

public class PhysicsReset : MonoBehaviour
{
	private void Start()
	{
		this.m_Rigidbodies = base.GetComponentsInChildren<Rigidbody>(true);
		this.m_Bodies = new PhysicsReset.Body[this.m_Rigidbodies.Length];
		for (int i = 0; i < this.m_Bodies.Length; i++)
		{
			this.m_Bodies[i] = new PhysicsReset.Body(this.m_Rigidbodies[i]);
			this.m_Bodies[i].SampleRigidBodyTransform();
		}
	}

	public void OnDisable()
	{
		// m_Bodies is still null if the component is disabled before Start runs, so nothing is
		// restored then.
		if (this.m_Bodies != null)
		{
			for (int i = 0; i < this.m_Bodies.Length; i++)
			{
				this.m_Bodies[i].RestoreSampleTransform();
				this.m_Bodies[i].Reset();
			}
		}
	}

	private Rigidbody[] m_Rigidbodies;

	private PhysicsReset.Body[] m_Bodies;

	/// <summary>
	/// Pairs one rigidbody with its transform and the local pose sampled from it.
	/// </summary>
	public class Body
	{
		public Body(Rigidbody rigidbody)
		{
			this.m_Body = rigidbody;
			this.m_Transform = rigidbody.transform;
		}

		/// <summary>
		/// Local values are kept, so the pose is restored relative to the parent even if the parent
		/// has moved.
		/// </summary>
		public void SampleRigidBodyTransform()
		{
			this.m_LocalPosition = this.m_Transform.localPosition;
			this.m_LocalRotation = this.m_Transform.localRotation;
		}

		public void RestoreSampleTransform()
		{
			this.m_Transform.localPosition = this.m_LocalPosition;
			this.m_Transform.localRotation = this.m_LocalRotation;
		}

		public void Reset()
		{
			this.m_Body.angularVelocity = Vector3.zero;
			this.m_Body.velocity = Vector3.zero;
			// Sleeping keeps the body from moving until something wakes it.
			this.m_Body.Sleep();
		}

		private Rigidbody m_Body;

		private Transform m_Transform;

		private Vector3 m_LocalPosition;

		private Quaternion m_LocalRotation;
	}
}
