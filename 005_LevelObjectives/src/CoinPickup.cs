/*
 * A pickup that spins its coin model about the vertical axis and keeps a glow quad facing away
 * from the main camera, scaled and shown according to the camera's distance. Awake caches the glow
 * transform, starts in coin mode and registers the coin with PickupManager, and OnDestroy
 * deregisters it before the base teardown. OnEnable stores the coin's horizontal distance from the
 * world origin, which OnPickupUpdate adds to the spin angle so coins at different radii turn out
 * of step. Rotation and glow both depend on the NoCoinRotation behaviour flag being clear.
 */
using UnityEngine;

public class CoinPickup : PickupBase {

	// MEMBERS
	[Header("~ Setup ~")]
	public Transform coinTransform; // The actual model we rotate - so we can apply offset
	public MeshRenderer glowRenderer;
	public GameObject coinModel;
    public GameObject footballModel;

    [System.NonSerialized]  // Parented object and the renderer we scale to glow
    [Header("~Internal~")]
    public Transform glowTrans;
	public float distance; // from center
	public float localRotOffset;
	public static float rotationSpeed = 180; // Rotation speed for all coins
	public static float offsetFactor = 10; // how much offset added for each unit from the center

	// INITIALIZATION
	//---------------------------------------------------------------------
	public override void Awake() {
		base.Awake();
		// Cached here so the per-frame glow code does not look up the renderer's transform each
		// update.
		glowTrans = glowRenderer.transform;
        SetFootballMode(false);
        PickupManager.Instance.RegisterCoin(this);
    }

	public override void OnDestroy() {
		PickupManager.Instance.DeregisterCoin (this);
		base.OnDestroy();
	}

    public void SetFootballMode(bool active)
    {
        // The coin model is always toggled, while the football model is optional and only toggled
        // when assigned.
        coinModel.SetActive(!active);
        if (footballModel != null)
        {
            footballModel.SetActive(active);
        }
    }

	// ACTIVATION
	//---------------------------------------------------------------------

	public override void OnPickup() {
		base.OnPickup();
	}

	public override void OnEnable() {
		base.OnEnable ();
		// Height is dropped: a coin at (3, 5, 4) gets distance 5.
		distance = Vector3.Distance(new Vector3(coinTransform.position.x, 0, coinTransform.position.z), Vector3.zero);
	}

	public override void OnDisable() {
		base.OnDisable ();
	}

 

    // UPDATE
    //---------------------------------------------------------------------

    public override void OnPickupUpdate() {
		base.OnPickupUpdate();

		// When the flag is set, both the spin and the glow update are skipped.
		if ((m_BehaviourFlags & eBehaviour.NoCoinRotation) == 0) {
			// APPLY ROTATION
			// Set rotation of turning object based on THIS coin pickup 
			float curRot = rotationSpeed * Time.time + distance * offsetFactor + localRotOffset;
			// With rotationSpeed 180 and offsetFactor 10, a coin at distance 5 with no local
			// offset at Time.time 2 gets 360 + 50 = 410 degrees, which Euler treats as 50.
			coinTransform.rotation = Quaternion.Euler(0, curRot, 0);


			// GLOW
            
			if(glowTrans != null && glowRenderer != null) {
				// LookRotation along the camera-to-glow vector points the glow's forward away from
				// the camera.
				glowTrans.rotation = Quaternion.LookRotation(glowTrans.position - SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform.position);
				float sqrDist = Vector3.SqrMagnitude(glowTrans.position - SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform.position);
							float sqrMin = PickupManager.Instance.m_MinCoinGlowDist*PickupManager.Instance.m_MinCoinGlowDist ;
                float sqrMax = PickupManager.Instance.m_MaxCoinGlowDistance * PickupManager.Instance.m_MaxCoinGlowDistance;
                // Squared distances avoid a square root. With min 10, max 20 and the camera 15
                // away: (225 - 100) / (400 - 100) ≈ 0.42, clamped to 0 inside min and 1 beyond
                // max.
                float factor = Mathf.Clamp01((sqrDist - sqrMin) / (sqrMax - sqrMin));
				// The glow is hidden only once the camera is at or beyond the max distance.
				glowRenderer.enabled = factor < 1.0f;
				// Uses 1 - factor, so the glow is at max scale when the camera is close and
				// shrinks toward min scale as it moves away.
				float scale = Mathf.Lerp(PickupManager.Instance.m_MinCoinGlowScale, PickupManager.Instance.m_MaxCoinGlowScale, 1.0f - factor);
				glowTrans.localScale = Vector3.one * scale;
			}
		}
	}


}
