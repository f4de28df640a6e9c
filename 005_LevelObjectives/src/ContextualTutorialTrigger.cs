/*
 * Marks a spot in a level where a contextual tutorial can fire. On enable it registers with
 * ContextualTutorialMgr with its collider turned off, and the manager later enables the colliders
 * of the triggers it chooses. Entering one reports to the manager only when the player faces the
 * configured direction. The manager then shows the first reported tutorial and disables every
 * trigger.
 */
using UnityEngine;
using static ValidationUtility;

[RequireComponent(typeof(Collider))]
public class ContextualTutorialTrigger: MonoBehaviour, IValidatable
{
    //used for displaying tricks/levels directionally
    public enum eDirectionMode
    {
        Both,
        Same,
        Opposite,
    }

    [SerializeField]
    private ContextualTutorialData m_Data;
    [SerializeField]
    private eDirectionMode m_TriggerDirection;

    private Transform m_TransformCache;
    private Collider m_ColliderCache;

    public eDirectionMode TriggerDirection
    {
        get
        {
            return m_TriggerDirection;
        }
    }

    public ContextualTutorialData Data
    {
        get
        {
            return m_Data;
        }
    }

    //implemented for editor usage
    private void SetData(ContextualTutorialData pData)
    {
        m_Data = pData;
    }

    /// <summary>
    /// Caches the collider that ColliderEnabled toggles; Unity runs Awake before OnEnable, so the
    /// cache already exists when OnEnable disables it.
    /// </summary>
    private void Awake()
    {
        m_TransformCache = transform;
        m_ColliderCache = GetComponent<Collider>();
    }

    public void OnTriggerEnter(Collider other)
    {
        // Ignores which collider entered and tests the player's transform instead.
        if(TransformDirectionTest(PlayerController.Instance.m_MiderelTransform))
        {
            //this sends off the message if this is the first tutorial trigger miderel hits
            ContextualTutorialMgr.Instance.OnTrigger(this);
        }
    }

    public void OnTriggerExit(Collider other)
    {
    }

    /// <summary>
    /// Starts disabled so the trigger cannot fire until the manager highlights it after the level
    /// intro.
    /// </summary>
    public void OnEnable()
    {
        ColliderEnabled = false;
        ContextualTutorialMgr.Instance.LevelStartRegister(this);
    }

    private void OnDisable()
    {
        ContextualTutorialMgr.Instance.UnregisterTrigger(this);
    }

    private void OnDrawGizmosInternal( bool fAsGizmo )
    {
        Collider collider = GetComponent<Collider>();
        if ( collider )
        {
            float halfZSize = collider.bounds.size.z;
        }
    }

    /// <summary>
    /// Indicates the direction in which this trick widget expects the spline walker to be facing.
    /// </summary>
    /// <param name="xform"></param>
    /// <returns>True if the transform's forward vector matches the direction mode of this trick.</returns>
    public bool TransformDirectionTest(Transform xform)
    {

        if (TriggerDirection == eDirectionMode.Both)
        {
            return true;
        }

        // Expresses the player's forward direction in this trigger's local space, so z is positive
        // when both face the same way. A forward equal to the trigger's gives z = 1, which passes
        // Same and fails Opposite; a perpendicular forward gives z = 0, which passes both.
        Vector3 objDir = transform.InverseTransformDirection(xform.forward);

        if (TriggerDirection == eDirectionMode.Same)
        {
            return objDir.z >= 0;
        }

        return objDir.z <= 0;
    }

    public void OnDrawGizmos()
    {
        OnDrawGizmosInternal( false );
    }

    public void OnDrawGizmosSelected()
    {
        OnDrawGizmosInternal( true );
    }

    public bool ColliderEnabled
    {
        get
        {
            return m_ColliderCache.enabled;
        }
        set
        {
            m_ColliderCache.enabled = value;
        }
    }

    public void RunValidation()
    {
        // The layer and trigger checks are both needed for OnTriggerEnter to be called for the
        // player at all.
        if(gameObject.layer != (int)GameController.GameLayers.MiscPlayerTrigger)
        {
            throw new ValidationException("gameObject must have a layer of GameController.GameLayers.MiscPlayerTrigger to receive collisions with active player. Layer: " + GameController.GameLayers.MiscPlayerTrigger, this.gameObject);
        }

        Collider col = GetComponent<Collider>();
        if(col == null || col.isTrigger == false)
        {
            throw new ValidationException("Contextual Tutorial Trigger must have a collider and is Trigger is enabled.", this.gameObject);
        }
    }
}
