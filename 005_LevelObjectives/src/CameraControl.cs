using UnityEngine;

/// <summary>
/// Camera control class.
/// </summary>
public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Character transform reference
    /// </summary>
    public Transform Character;

    /// <summary>
    /// Camera transform reference
    /// </summary>
    Transform _camXForm;

    /// <summary>
    /// The sitting distance of the camera. Interpolation is required for the artistic control
    /// </summary>
    public float Distance = 10.0f;

    /// <summary>
    /// The sitting height of the camera. Interpolation is required for the artistic control
    /// </summary>
    public float Height = 2.0f;

    /// <summary>
    /// Called when the MonoBehaviour instance is initialized.
    /// </summary>
    void Start()
    {
        // Cached once; the camera must be on this object.
        _camXForm = this.transform;
    }

    /// <summary>
    /// Called when the MonoBehaviour instance is updated.
    /// </summary>
    void Update()
    {
        // Orbits a vertical axis through the world origin, keeping the camera on the far side of
        // the character from that axis.
        Vector3 dominantAxis, tempVec;
        Vector3 targetDir;
        Vector3 pos;

        // Point on the vertical axis at the character's height
        dominantAxis = new Vector3(0, Character.position.y, 0);

        // This value will want to be interpolated, but is used to just about keep a safe track.
        tempVec = Character.position;

        // Get the target heading of the tracked character
        targetDir = tempVec - dominantAxis;

        // Ray from the axis point towards the character.
        Ray tempRay = new Ray(dominantAxis, targetDir);

        // Grab the final heading.
        targetDir = tempVec - dominantAxis;

        // Store the target position of the camera.
        pos = tempRay.GetPoint((targetDir.magnitude + Distance)) + new Vector3(0, Height, 0);

        // Set the camera position
        _camXForm.position = new Vector3(Mathf.Lerp(_camXForm.position.x, pos.x, 0.08f), Mathf.Lerp(_camXForm.position.y, pos.y, 0.01f), Mathf.Lerp(_camXForm.position.z, pos.z, 0.08f));

        // Look at the axis point
        _camXForm.LookAt(dominantAxis);
    }
}
