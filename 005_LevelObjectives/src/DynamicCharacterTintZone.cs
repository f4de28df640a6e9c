/*
 * Marks a trigger collider as a zone whose TintName names a character tint. RunValidation checks,
 * in order, for a Collider, layer 8, the event tag and a known TintName, and throws a
 * ValidationException naming the object at the first failure.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// A character instance will be tinted to the set color when they enter this trigger.
/// </summary>
[RequireComponent(typeof(Collider))]
public class DynamicCharacterTintZone : MonoBehaviour, ValidationUtility.IValidatable
{
    [Tooltip("This MaterialTint name must exist in all EffectStates in the EffectsManager prefab.")]
    public string TintName = "";

    #region Interface Implementation
    public void RunValidation()
    {
        var collider = GetComponent<Collider>();

        if (collider == null)
            throw new ValidationException(string.Format("{0} does not have a Collider component.", name), gameObject);

        if (gameObject.layer != 8)
            throw new ValidationException(string.Format("{0} is not in the correct layer (8)", name), gameObject);

        if (gameObject.tag != MoonBug.kTagEvent)
            throw new ValidationException(string.Format("{0} is not in the correct tag (" + MoonBug.kTagEvent + ")", name), gameObject);

        // TintName must exactly match, case included, one of the names listed by the effects
        // manager from the track service provider.
        if (!StaticTrackServiceProvider.Get().effectsMgr.ListAllMaterialTintNames().Contains(TintName))
            throw new ValidationException(string.Format("{0} is not a valid TintName. Is it defined in all EffectStates on the EffectsManager prefab? ({1})", TintName, name), gameObject);
    }
    #endregion
}
