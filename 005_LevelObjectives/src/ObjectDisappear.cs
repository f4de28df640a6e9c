using UnityEngine;

/// <summary>
/// Moves the object up and away and shrinks it over `speed` seconds, then disables it, removes this
/// component and restores the original transform.
/// </summary>
public class ObjectDisappear : MonoBehaviour
{
    float timeSince = 0f;
    float speed = 0.25f;

    Vector3 origPos = Vector3.zero;
    Vector3 origScale = Vector3.one;
    Vector3 finalPos = Vector3.zero;

	// Use this for initialization
    void OnEnable()
    {
        origPos = transform.position;
        origScale = transform.localScale;
        finalPos = origPos + new Vector3( 0, 10, 10 );

	}

    void OnDisable()
    {
        gameObject.SetActive( false );
        // The original world position is stored in origPos and restored here as a world position,
        // so parented objects return to the same place.
        transform.position = origPos;
        transform.localScale = origScale;
        Destroy( this );
    }

	// Update is called once per frame
	void Update () {

        timeSince += Time.deltaTime;

        float percentageDone = Mathf.Clamp01( timeSince / speed );
        transform.position = Vector3.Lerp( origPos, finalPos, percentageDone);
        transform.localScale = Vector3.Lerp( Vector3.one, Vector3.zero, percentageDone );

        if (percentageDone >= 1f)
        {
            this.enabled = false;
        }
	}
}
