/*
 * Tilts the Skateboard child about its local X axis to follow the ground under two trucks, in edit
 * mode as well as play. Each Update casts a ray down through each truck via PhysicsVis and drops
 * hits whose surface faces too far from local up. It then takes the angle from the slope between
 * both hit points, or from one hit's normal if only one truck landed. With no hit, the last
 * rotation is kept. The angle math works in the space of the cached m_Transform, which Start sets.
 */
using System;
using UnityEngine;
using PhysicsVisualisation;

[ExecuteInEditMode]
public class SkateboardAngleController : MonoBehaviour {
	public Transform Skateboard;
	public PhysicsCastVisualiser PhysicsVis;

	[SerializeField] private Truck m_Truck0;
	[SerializeField] private Truck m_Truck1;

	[SerializeField][HideInInspector] Transform m_Transform;
	public Transform Transform { get { return m_Transform; } }

	public float RayLengthUnderShoot = 0.5f;
	public float RayLengthOverShoot = 1f;

	[Tooltip( "Whats the max angle of a ray to the colider normal that we should consider? Useful to ignore oblique angles of colliders." )]
	[SerializeField] float RayHitMaxAngle = 45f;

	public int CollisionLayerMask = int.MaxValue;

	public float CalculatedAngleLocal { get; private set; }
	public Vector3 CalculatedNormalLocal { get { return Quaternion.Euler( CalculatedAngleLocal, 0f, 0f ) * Vector3.up; } }
	public Vector3 CalculatedNormalWorld { get { return m_Transform.rotation * CalculatedNormalLocal; } }

	void Start() {
		m_Transform = this.transform;
		CalculatedAngleLocal = 0f;

		PhysicsVis.enabled = false;
	}
		
	public void Update() {
		float angle;
		if ( GetLocalTiltX( out angle ) ) {
			CalculatedAngleLocal = angle;
			Skateboard.localRotation = Quaternion.Euler( angle, 0f, 0f );
		}
	}

	public void Reset() {
		Skateboard.localRotation = Quaternion.identity;
		CalculatedAngleLocal = 0f;
	}

	[ContextMenu( "Calculate Angle")]
	private bool GetLocalTiltX( out float angle ) {
		CastRay( m_Truck0 );
		CastRay( m_Truck1 );

		if ( m_Truck0.WasHit && m_Truck1.WasHit ) {

			Vector3 start = m_Transform.InverseTransformPoint( m_Truck0.HitInfo.point );
			Vector3 end = m_Transform.InverseTransformPoint( m_Truck1.HitInfo.point );

			Vector3 diff = end - start;

			// Slope of the line between the hits in local Y/Z, negated. For example, truck1
			// sitting 0.1 higher over 1 unit of Z gives atan2(0.1, 1) ≈ 5.7°, so angle ≈ -5.7.
			angle = -Mathf.Atan2( diff.y, diff.z ) * Mathf.Rad2Deg;

			return true;
		} else if( m_Truck0.WasHit ) {
			angle = TranslateNormalToAngleLocal( m_Truck0.HitInfo.normal );
			return true;
		} else if ( m_Truck1.WasHit ) {
			angle = TranslateNormalToAngleLocal( m_Truck1.HitInfo.normal );
			return true;
		} else {
			angle = 0f;
			return false;
		}
	}

	void CastRay( Truck a_Truck ) {
		if ( a_Truck.Transform == null ) {
			// Returns with WasHit and HitInfo still holding the previous cast's values.
			Debug.LogError( "a_Truck.Transform is null; did you assign transforms in SkateboardAngleController?", this.gameObject );
			return;
		}

		RaycastHit hitInfo;
		a_Truck.WasHit = CastRay( a_Truck.Transform, out hitInfo );
		a_Truck.HitInfo = hitInfo;

		if( a_Truck.WasHit ) {
			Vector3 invNormal = m_Transform.InverseTransformDirection( a_Truck.HitInfo.normal );
			// Normal angle in the local Y/Z plane. Flat ground (0,1,0) gives 90, so with
			// RayHitMaxAngle 45 only 45..135 is kept.
			a_Truck.RayHitAngle = Mathf.Rad2Deg * Mathf.Atan2( invNormal.y, invNormal.z );

			if ( a_Truck.RayHitAngle < 90f - RayHitMaxAngle || a_Truck.RayHitAngle > 90f + RayHitMaxAngle ) {
				a_Truck.WasHit = false;
			}
		}
	}

	float TranslateNormalToAngleLocal( Vector3 normal ) {
		// Turning the normal 90° about X maps local up onto Z, so flat ground gives atan2(0, 1) =
		// 0.
		Vector3 normalInLocalSpace = Quaternion.Euler( 90f, 0f, 0f ) * m_Transform.InverseTransformDirection( normal );
		float angle = -Mathf.Atan2( normalInLocalSpace.y, normalInLocalSpace.z ) * Mathf.Rad2Deg;
		return angle;
	}

	bool CastRay( Transform truck, out RaycastHit hitInfo ) {
		Vector3 down = truck.TransformDirection( new Vector3( 0f, -1f, 0f ) );
		// Starts RayLengthUnderShoot above the truck and runs past it by RayLengthOverShoot; the
		// defaults give 0.5 above and 1.5 in total.
		return PhysicsVis.Raycast( "Skateboard/Truck Raycasting", truck.position - down * RayLengthUnderShoot, down, out hitInfo, RayLengthUnderShoot + RayLengthOverShoot, CollisionLayerMask );
	}

	[Serializable]
	public class Truck {
		public Transform Transform;
		public float RayHitAngle { get; set; }
		public bool WasHit { get; set; }
		public RaycastHit HitInfo { get; set; }
	}
}
