/*
 * Turns two groups of GameObjects on and off to match the player's direction from GameController:
 * the forwards group is active and the reverse group inactive when the direction counts as a
 * match, and the other way round when it doesn't. The current direction is applied on enable, and
 * the handler stays subscribed to direction changes until disable. RunValidation checks that
 * neither group holds null entries or objects outside this transform's hierarchy.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Serialization;

/// <summary>
/// Objects can be assigned, and enabled based on what direction the player is going
/// </summary>
public class DirectionEnabled : MonoBehaviour, ValidationUtility.IValidatable
{
    #region Enums
    /// <summary>
    /// Local compares the player's direction with this transform's facing; World uses the player's
    /// direction flag as it is.
    /// </summary>
    public enum ComparisonMode
    {
        /// <summary>
        /// Comparison mode where player moving forward is the forward direction of this transform
        /// </summary>
        Local = 0,
        /// <summary>
        /// Comparison mode where objects are enabled if the player is going positive world z axis
        /// </summary>
        World = 1,
    }
    #endregion

    #region Serialised Data
    [SerializeField]
    [Tooltip("If Local, forward objects are shown if player is moving in forwards direction of this transform. If world, forward objects are shown if player is moving forwards in world space, regardless of this transforms orientation")]
    ComparisonMode m_PlayerComparisonMode = ComparisonMode.Local;

    [SerializeField]
    [FormerlySerializedAs("m_ObjectsSameDir")]
    [Tooltip("Objects that will be enabled when the player is going in the same direction as this object's transform")]
    GameObject[] m_ObjectsForwards = null;

    [SerializeField]
    [FormerlySerializedAs("m_ObjectsOppositeDir")]
    [Tooltip("Objects that will be enabled when the player is going in the opposite direction as this object's transform")]
    GameObject[] m_ObjectsReverse = null;
    #endregion

    #region Data
    private Transform m_Transform;
    #endregion

    #region Lifecycle
    public void Awake()
    {
        // Awake runs before OnEnable, so the cached transform is ready when ApplyPlayerDirection
        // first runs.
        m_Transform = transform;
    }
    public void OnEnable()
    {
        // Applying the current direction at once sets the groups correctly now, without waiting
        // for the next change event.
        ApplyPlayerDirection(GameController.Instance.ForwardsMode);
        GameController.Instance.OnPlayerDirectionChanged += ApplyPlayerDirection;
    }

    public void OnDisable()
    {
        // Removes the same handler added in OnEnable, so a disabled component no longer toggles
        // its objects.
        GameController.Instance.OnPlayerDirectionChanged -= ApplyPlayerDirection;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Evaluates if the comparison of some transform against the of the comparison mode
    /// </summary>
    /// <param name="_transform"></param>
    /// <param name="_playerForwardDirection"></param>
    /// <returns></returns>
    public static bool EvaluateIsSameDirection(Transform _transform, bool _playerForwardDirection)
    {
        // The transform faces forwards only if its forward vector has a positive world z; a z of
        // exactly 0 counts as backwards. For example, rotated 180 degrees about y, forward.z is
        // -1, so with the player going forwards the result is false and the reverse group is
        // enabled.
        bool isForwards = _transform.forward.z > 0.0f;
        var forwards = _playerForwardDirection;
        bool result = (isForwards == forwards);

        return result;
    }
    #endregion

    #region Event Handlers
    private void ApplyPlayerDirection(bool _playerForwardDirection)
    {
        switch(m_PlayerComparisonMode)
        {
            case ComparisonMode.Local:
            {
                bool isSameDirection = EvaluateIsSameDirection(m_Transform, _playerForwardDirection);
                ApplyBool(isSameDirection);
                break;
            }
            case ComparisonMode.World:
            {
                ApplyBool(_playerForwardDirection);
                break;
            }
        }
           
    }

    /// <summary>
    /// The two groups always receive opposite states, and a null array is skipped.
    /// </summary>
    private void ApplyBool(bool _value)
    {
        if(m_ObjectsForwards != null)
        {
            foreach (var go in m_ObjectsForwards)
                go.SetActive(_value);
        }

        if (m_ObjectsReverse != null)
        {
            foreach (var go in m_ObjectsReverse)
                go.SetActive(!_value);
        }
    }
    #endregion

    #region Interface Implementation
    public void RunValidation()
    {
        // Any null entry in either group fails validation before the hierarchy check.
        if(m_ObjectsForwards.Contains(null)
        ||  m_ObjectsReverse.Contains(null))
           throw new ValidationException("DirectionEnabled list contains null entries: " + name, gameObject);

        GameObject obj = null;
        if (m_ObjectsForwards != null)
        {
            // Finds the first object that is not a descendant of this transform; the reverse group
            // is searched only when the forwards group has none, so the exception names a single
            // offender.
            obj = m_ObjectsForwards.FirstOrDefault(m => (m != null) && !ValidationUtility.IsTransformDescendant(transform, m.transform));
        }

        if (obj == null && m_ObjectsReverse != null)
        {
            obj = m_ObjectsReverse.FirstOrDefault(m => (m != null) && !ValidationUtility.IsTransformDescendant(transform, m.transform));
        }
        
        if (obj)
            throw new ValidationException("DirectionEnabled contains a non-descendant object: " + obj.name, obj);
    }
    #endregion
}
