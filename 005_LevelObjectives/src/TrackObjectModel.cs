/*
 * Attached to track object prefabs. In Awake it caches its own Transform and GameObject. Between
 * AppliedToTrack and RemovedFromTrack it holds the TrackObjectCollision it was applied with and
 * raises matching callbacks. Validation rejects MeshColliders and incomplete surface mapping
 * entries, and lookups map a physics material to a replacement by the surface's name.
 */
using ResourceMan;
using UnityEngine;

[ExecuteInEditMode]
public class TrackObjectModel : MonoBehaviour, ValidationUtility.IValidatable
{
    [HeaderAttribute("Physics Surface mapping")]
    [SerializeField] public SurfaceMapping[] m_SurfaceMapping;

    public static bool drawCollision = true;

    [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
    private Transform m_TransformInternal;
    /// <summary>
    /// Filled in Awake; null before that runs.
    /// </summary>
    [HideInInspector] public Transform _transform {
        get => this.m_TransformInternal;
        private set => m_TransformInternal = value;
    }
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private GameObject m_GameObjectInternal;
   [HideInInspector] public GameObject _gameObject {
      get => this.m_GameObjectInternal;
      private set => m_GameObjectInternal = value;
   }

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   TrackObjectCollision _trackObjectCollision;

   public System.Action<TrackObjectModel> OnAppliedToTrack;
   public System.Action<TrackObjectModel> OnRemovedFromTrack;

   public TrackObjectCollision trackObjectCollision
   {
      get
      {
         return _trackObjectCollision;
      }
      protected set
      {
         _trackObjectCollision = value;
      }
   }

    protected virtual void Awake()
   {
      _transform = transform;
      _gameObject = gameObject;
   }

   [HeaderAttribute("Editor Gizmos Override")]
   public bool m_overrideModelBounds = false;
   /// <summary>
   /// Read by the layer view's gizmo when m_overrideModelBounds is set, as the box length starting
   /// at z 0.
   /// </summary>
   public float m_boundsLength = 10.0f;

   [System.NonSerialized]
   public GameObject visualiseCollisionObj;

   bool hasAppliedToTrack;
   /// <summary>
   /// The collision is stored before the callback fires, so listeners can already read
   /// trackObjectCollision.
   /// </summary>
   public virtual void AppliedToTrack( TrackObjectCollision collision )
   {
      trackObjectCollision = collision;

      if ( OnAppliedToTrack != null )
      {
         OnAppliedToTrack( this );
      }

      hasAppliedToTrack = true;
   }

   /// <summary>
   /// Listeners are invoked before the collision is cleared, so they still see the one being
   /// removed.
   /// </summary>
   public virtual void RemovedFromTrack()
   {
      if ( OnRemovedFromTrack != null )
      {
         OnRemovedFromTrack.Invoke( this );
      }

      trackObjectCollision = null;
      hasAppliedToTrack = false;
   }

   /// <summary>
   /// Throws a ValidationException at the first problem found. A null entry and a null Surface
   /// produce the same message.
   /// </summary>
   public virtual void RunValidation()
   {
      ValidationUtility.CheckMissingMeshes( gameObject );

      if( gameObject.GetComponentsInChildren<MeshCollider>(true).Length > 0 )
      {
         throw new ValidationException("MeshCollider found! They are way too expensive. Please use boxes or other primitives.", gameObject);
      }
      
      if( m_SurfaceMapping != null && m_SurfaceMapping.Length > 0 )
      {
         for( int i = 0 ; i < m_SurfaceMapping.Length ; ++i )
         {
            if (m_SurfaceMapping[i] == null)
               throw new ValidationException( "Null slot in surface mapping list.", gameObject );
            if (m_SurfaceMapping[i].Surface == null)
               throw new ValidationException( "Null slot in surface mapping list.", gameObject );
            if (m_SurfaceMapping[i].Material == null)
               throw new ValidationException( "Material missing in surface mapping list.", gameObject );
         }
      }
   }
 
   // Visualise in editor scene, during play.
   protected virtual void OnDrawGizmos()
   {
      DrawGizmos( false );
   }

   // Visualise in editor scene, during play. This gizmo is displayed when object is selected.
   protected virtual void OnDrawGizmosSelected()
   {
      DrawGizmos( true );
   }

   // Utility method
   public virtual void DrawGizmos( bool just_selected )
   {
      if ( TrackSystemHelper.hideTrackGizmos )
      {
         return;
      }
   }

   public PhysicMaterial GetSurfaceMaterial( PhysicMaterial material )
   {
      // Runtime material copies carry an "(Instance)" suffix. Example: "Ice (Instance)" becomes
      // "Ice " and then "Ice" after trimming, so it matches the asset's name.
      return GetSurfaceMaterial( material.name.Replace("(Instance)","").TrimEnd() );
   }

   /// <summary>
   /// The first mapping whose Surface name matches exactly wins. The result is null for an empty
   /// name or when nothing matches, and m_SurfaceMapping must be non-null whenever a name is given.
   /// </summary>
   public PhysicMaterial GetSurfaceMaterial( string surfaceName )
   {
      // If we have a name...
      if ( !string.IsNullOrEmpty( surfaceName ) )
      {
         for ( int j = 0; j < m_SurfaceMapping.Length; j++ )
         {
            // If the mapping matches the hit name...
            if ( m_SurfaceMapping[ j ].Surface != null && m_SurfaceMapping[ j ].Surface.name.Equals( surfaceName ) )
            {
               // Return the mapped material.
               return ( m_SurfaceMapping[ j ].Material );
            }
         }
      }

      return null;
   }
}
