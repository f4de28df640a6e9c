/*
 * Binds one TrackObjectData record to a position along a spline owned by the enclosing TrackLayer,
 * and previews it in the editor. Outside play mode, each Update calls RefreshAll, which does four
 * things in order. It re-finds the parent layer and renames the GameObject from the data's prefab
 * paths. It snaps the transform onto the nearest spline point and stores the distance along the
 * spline, then recomputes pooling ranges from the z extents of every loaded theme's prefabs.
 * Finally it rebuilds and draws a mesh preview. The data and the parent layer are found lazily in
 * the hierarchy and cached in fields, and a factory maps each data class to the view component to
 * add for it.
 */
using System;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

// Track layer objects represent a 'view' in the MVC paradigm, that represent data in the project.
// These objects rely on scripted objects in ResourceMan in order to store the data.
// Input the scripted object into the instance, and refresh the scene.
// The layer will then attempt to create the description of the data as a prefab in the game world, ready for playback.
// Key to this process is the term "themes", where the configuration of themes decides
// which game instances make up the full game at this position.

// These layer objects are also containers which can be automatically plopped into the world, via the use of reference tracks.
// These layer objects should contain the probability and logic behind how they are generated.

[ExecuteInEditMode]
public class TrackObjectLayerView : MonoBehaviour, ITrackObjectLayerView
{
   [SerializeField]
   TrackObjectData _data;
   [HideInInspector]
   public TrackObjectData data
   {
      get
      {
         // When nothing was assigned, the first ITrackObjectData returned by
         // GetInterfacesInChildren for this GameObject is adopted and cached. The cast throws
         // InvalidCastException if that component is not a TrackObjectData. The property stays
         // null when none exists, and the search repeats on every read until one does.
         if ( _data == null )
         {
            List<ITrackObjectData> inChildren = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>( gameObject, true );

            if ( inChildren.Count > 0 ) 
            {
               _data = (TrackObjectData)inChildren[ 0 ];
            }
         }
         return _data;
      }
      set
      {
         _data = value;
      }
   }

   public MonoBehaviour viewMonoBehaviour
   {
      get
      {
         return this;
      }
   }

   /// <summary>
   /// AddViewForData hands data over here; because of the cast, this view only accepts
   /// TrackObjectData or its subclasses.
   /// </summary>
   public void SetData( ITrackObjectData a )
   {
      data = (TrackObjectData)a;
   }

   /// <summary>
   /// Not serialized, so after a reload it is null until the parent property or RefreshParent
   /// resolves it again.
   /// </summary>
   [NonSerialized]
   TrackLayer _parent;
   public const string toolTipLockSplineOffsets = "When moving transforms around, this will force the user to change the offset from the spline by hand." +
         "If disabled, moving the transform will also change the spline offset, allowing the object to be moved away from the spline.";

   public const string toolTipClampPositions = "Applied when object is selected, it will clamp movement to neared meter.";

   protected MeshVisualiser visualiser = new MeshVisualiser();

   [Tooltip( "Disabling this stops the object being selectable in the scene view with the mouse" )]
   [SerializeField]
   bool m_SelectableInSceneView = true;

   /// <summary>
   /// Static, so the setting is shared by every view in the editor session.
   /// </summary>
   public static bool clampPositions = true;
   static bool? _showPrefabBounds_Editor = null;

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   static bool _showModelCollision;

   public static bool ShowModelCollision
   {
      get
      {
         return _showModelCollision;
      }
      set
      {
         _showModelCollision = value;
      }
   }

   /// <summary>
   /// Resolves lazily through RefreshParent and stays null when no TrackLayer is an ancestor, which
   /// is why most callers test it first.
   /// </summary>
   public TrackLayer parent
   {
      get
      {
         if ( _parent == null )
         {
            RefreshParent();
         }
         return _parent;
      }
   }

   protected virtual void Awake()
   {
      
   }

   public virtual Type GetExpectedModelType()
   {
      return typeof( TrackObjectModel );
   }

   public virtual Type GetExpectedCollisionType()
   {
      return typeof( TrackObjectCollision );
   }

   public void RefreshParent()
   {
      _parent = GetComponentInParent<TrackLayer>();
   }

   public virtual ResourceMan.ResManAsset GetModelPrefabPathAttrib()
   {
      return new ResourceMan.ResManAsset( null, "ModelPrefabPathAttrib" );
   }

   public virtual ResourceMan.ResManAsset GetCollisionPrefabPathAttrib()
   {
      return new ResourceMan.ResManAsset( null, "CollisionPrefabPathAttrib" );
   }

   /// <summary>
   /// The spline point at tf is in layer space. The data's positional offset is rotated by the
   /// spline orientation at that point, added to it, and the sum is transformed to world space by
   /// the parent. Example: with an identity orientation and an offset of (2,0,0), the result sits 2
   /// units along the spline frame's x. This needs both the parent and the spline to exist.
   /// </summary>
   public Vector3 GetPosition(float tf)
   {
      var spline = FindCachedLocalSpline();
      Quaternion rot = spline.GetOrientationFast(tf);
      return parent.transform.TransformPoint(spline.InterpolateFast(tf) + rot * (Vector3)data.splineOffsetPos);
   }

   /// <summary>
   /// Composes three rotations in order: the layer's world rotation, the spline's orientation at
   /// tf, then the data's Euler offset.
   /// </summary>
   public Quaternion GetRot(float tf)
   {
      var spline = FindCachedLocalSpline();

      return Matrix44_GetRotation.GetRotation( parent.transform.localToWorldMatrix ) * spline.GetOrientationFast( tf ) * Quaternion.Euler( data.splineOffsetRot );
   }

   /// <summary>
   /// The spline is looked up by the data's splineName; the result is null when there is no parent
   /// layer.
   /// </summary>
   public ICurvyBaked FindCachedLocalSpline()
   {
      if ( parent )
      {
         return parent.FindCachedLocalSpline( data.splineName );
      }
      else
      {
         return null;
      }
   }

   /// <summary>
   /// An empty model path returns null before any themed load is tried. The collision path below is
   /// passed on unchecked.
   /// </summary>
   public virtual GameObject GetModelPrefab()
   {
      if ( parent == null ) return null;

      if ( string.IsNullOrEmpty( data.modelPrefabPath ) ) return null;

      return parent.LoadThemedPrefab<GameObject>( data.modelPrefabPath );
   }

   public virtual GameObject GetCollisionPrefab()
   {
      if ( parent == null ) return null;

      return parent.LoadThemedPrefab<GameObject>( data.collisionPrefabPath );
   }

   protected virtual string GetTrackObjectTypeName()
   {
      return "object";
   }

   /// <summary>
   /// With contiguousGroup "A" and the base type name, this yields "TrackObjectLayerViewA object ".
   /// With no group it yields "TrackObjectLayerViewobject ".
   /// </summary>
   public virtual string GetLayerPrefixName()
   {
      if ( string.IsNullOrEmpty( data.contiguousGroup ) )
      {
         return "TrackObjectLayerView" + GetTrackObjectTypeName() + " ";
      }
      else
      {
         return "TrackObjectLayerView" + data.contiguousGroup + " " + GetTrackObjectTypeName() + " ";
      }
   }

   /// <summary>
   /// With ExecuteInEditMode this runs in the editor every frame. In play mode it returns at once,
   /// so nothing is refreshed at runtime.
   /// </summary>
   public virtual void Update()
   {
      if ( Application.isPlaying ) return;

      RefreshAll();
   }

   /// <summary>
   /// The parent is refreshed first because naming, data refresh and visualisation all read it.
   /// </summary>
   public void RefreshAll(bool doVisualisation=true)
   {
      RefreshParent();
      RefreshName();
      RefreshData();

      if ( doVisualisation )
      {
         RefreshVisualisation();
      }
   }


   // Refresh a data in the TrackObject_Data, so that it isnt stale.
   protected virtual void RefreshData()
   {
      // When the transform projects inside the spline's span, it is moved onto the nearest spline
      // point and orientation, and the distance along the spline is stored. The sideways offset
      // that was measured is discarded. Pooling ranges are then recomputed against all loaded
      // themes on every call, even when the projection fails.
      Vector3 splinePos;
      Quaternion rot;

      // If this is not a dynamic track ref, it needs an update
      if ( parent != null && CalcTrackObjectSplineOffset( parent, data.splineName, transform.position, transform.rotation, out splinePos, out rot, out var splineOffset, out var splinePosDist ) )
      {
         transform.position = splinePos;
         transform.rotation = rot;
         data.layerSplineDist = splinePosDist;
      }

      // Both prefab paths are measured; an empty path is skipped inside the loop.
      CalculateRangesForThemes( data, new string[]{ data.modelPrefabPath, data.collisionPrefabPath }, ResourceMan.ResMan.Instance.GetListOfLoadedThemes(), out float minpos, out float maxpos );
      data.poolingRangeMin = minpos;
      data.poolingRangeMax = maxpos;
   }

   /// <summary>
   /// Returns false, with all outputs zero or identity, when the named spline is missing or the
   /// layer's refTrack is a DynamicTrackRef no longer than 0.1. Despite their names, localSpacePos
   /// and localSpaceRot are produced in world space.
   /// </summary>
   public static bool CalcTrackObjectSplineOffset( TrackLayer trackLayer, string splineName, Vector3 worldSpacePos, Quaternion worldSpaceRot, out Vector3 localSpacePos, out Quaternion localSpaceRot, out Vector2 localSpaceOffset, out float splinePosDist )
   {
      localSpacePos = Vector3.zero;
      localSpaceRot = Quaternion.identity;
      localSpaceOffset = Vector2.zero;
      splinePosDist = 0;

      ICurvyBaked spline = trackLayer.FindCachedLocalSpline( splineName );

      // For a dynamic track, this means its not set up likely and it doesnt matter anyway
      if ( spline == null || ( trackLayer.refTrack is DynamicTrackRef && trackLayer.dynamicLength <= 0.1f ) )
      {
         return false;
      }

      // Convert from world to local
      Vector3 obj_splinePos;
      Quaternion obj_splineRot;
      
      Transform t = trackLayer.transform;

      // Spline queries work in the layer's space, so the world position is first brought into it.
      Vector3 nonLocalTrackPosition = t.worldToLocalMatrix.MultiplyPoint( worldSpacePos );
      obj_splinePos = spline.GetNearestPointOnApproximation( nonLocalTrackPosition, out float splineTf );
      obj_splineRot = spline.GetOrientationFast( splineTf );

      // Expresses the displacement from the nearest point in the spline's own frame. The end
      // checks below treat its z as the component along the spline.
      Vector3 obj_offset = Quaternion.Inverse( obj_splineRot ) * ( nonLocalTrackPosition - obj_splinePos );

      // If the result was that this was outside of a min/max bounds, we pass.
      if ( splineTf >= 1 && obj_offset.z > 0 ) return false;
      // Example: the nearest point is the end (tf 1) and the offset z is 3, so the object lies 3
      // units past the end and is rejected, leaving the transform untouched. The same applies
      // before the start when z is negative.
      if ( splineTf <= 0 && obj_offset.z < 0 ) return false;

      // Any parameter outside 0 to 1 is rejected as well.
      if ( splineTf < 0 ) return false;
      if ( splineTf > 1 ) return false;

      // Convert from local to world again.
      obj_splinePos = t.localToWorldMatrix.MultiplyPoint( obj_splinePos );

      localSpacePos = obj_splinePos;

      // Combines the layer's world rotation with the spline orientation, so the result is a world
      // rotation.
      localSpaceRot = Matrix44_GetRotation.GetRotation( t.localToWorldMatrix ) * spline.GetOrientationFast( splineTf );
      // The Vector3 to Vector2 conversion keeps x and y and drops z.
      localSpaceOffset = obj_offset;
      // Converted to distance along the spline; RefreshData stores it as layerSplineDist.
      splinePosDist = spline.TFToDistance( splineTf );

      return true;
   }

   /// <summary>
   /// The model path is preferred, then the collision path, then an empty name. Example: a model
   /// path shown by PrettyAssetName as "Rock" gives "TrackObjectLayerViewobject - Rock".
   /// </summary>
   public virtual void RefreshName()
   {
      if ( data != null )
      {
         string modelName;
         if ( !string.IsNullOrEmpty( data.modelPrefabPath ) )
         {
            modelName = ResourceMan.ResMan.PrettyAssetName( data.modelPrefabPath );
         }
         else if ( !string.IsNullOrEmpty( data.collisionPrefabPath ) )
         {
            modelName = ResourceMan.ResMan.PrettyAssetName( data.collisionPrefabPath );
         }
         else
         {
            modelName = string.Empty;
         }
         
         name = GetLayerPrefixName() + "- " + modelName;
      }
   }

   /// <summary>
   /// The previous meshes are destroyed before rebuilding so they do not accumulate. Drawing
   /// happens only when the object is active, has a parent and passes IsConfigActive.
   /// </summary>
   public void RefreshVisualisation()
   {
      RefreshParent(); // Because this is called from outside often, we guarantee this is alway ok
      DestroyVisualisation();
      BuildVisualisation();

      if ( gameObject.activeInHierarchy && parent != null && IsConfigActive() )
      {
         DrawVisualisation();
      }
   }

   /// <summary>
   /// Requires a non-null parent. A layer with zero configurations shows everything. Otherwise the
   /// data must share a bit with the layer's config mask and contain the bit for the current
   /// quality. Example: quality 2 gives 1&lt;&lt;2 = 4, and activeQualityFlags 5 (bits 0 and 2)
   /// gives 4 &amp; 5 = 4, so the view is active.
   /// </summary>
   public bool IsConfigActive()
   {
      if ( parent.configurationCount == 0 ) return true;

      return ( parent.visualisationConfigMask & data.activeConfigs ) != 0
         && ( 1 << (int)parent.visualisationQuality & (int)data.activeQualityFlags ) != 0;
   }

   protected virtual void OnDestroy()
   {
      DestroyVisualisation();
   }

   public virtual GameObject GetGameObjectForVisualisation()
   {
      return GetModelPrefab();
   }

   public virtual GameObject GetCollisionForVisualisation()
   {
      return GetCollisionPrefab();
   }

   public virtual void DestroyVisualisation()
   {
      if ( visualiser != null )
      {
         visualiser.DestroyMeshes();
      }
   }

   /// <summary>
   /// The model prefab is built with its root's inverse matrix, so the meshes end up in the prefab
   /// root's local space. DrawVisualisation then places them.
   /// </summary>
   public virtual void BuildVisualisation()
   {
      if ( parent != null )
      {
         var go = GetGameObjectForVisualisation();

         if ( go )
         {
            // In this instance we dont use the object transform, we use the identity because we draw in our local space.
            visualiser.BuildGameObject( go, go.transform.worldToLocalMatrix );
         }
      }
   }

   /// <summary>
   /// The data's total offset is taken relative to this transform, which RefreshData keeps on the
   /// spline. Position and rotation go to world space, and scale is always one.
   /// </summary>
   public virtual void GetObjectPosition( out Vector3 position, out Quaternion rotation, out Vector3 scale )
   {
      data.GetTotalSplineOffset( out position, out rotation );
      position = transform.localToWorldMatrix.MultiplyPoint( position );
      rotation = Matrix44_GetRotation.GetRotation( transform.localToWorldMatrix ) * rotation;
      scale = Vector3.one;
   }

   /// <summary>
   /// Nothing is drawn until the layer has a reference track.
   /// </summary>
   protected virtual void DrawVisualisation()
   {
      if ( parent && parent.refTrack )
      {
         GetObjectPosition( out var pos, out var rot, out var scale );
         visualiser.DrawMeshes( Matrix4x4.TRS( pos, rot, scale ) );
      }
   }

   /// <summary>
   /// Every non-empty path is loaded in every theme, and the union of their z extents is kept.
   /// Example: theme A spans z -2 to 5 and theme B spans -1 to 8, giving min -2 and max 8. If no
   /// prefab loads, both outputs are 0.
   /// </summary>
   public void CalculateRangesForThemes( ITrackObjectData trackObjectData , string[] possiblePrefabNames, string[] themeNames, out float minpos, out float maxpos )
   {
      // Find min/max, we'll use this later on to determine object pooling ranges.
      // This allows us to dynamically determine position of next object to place based on theme, which will result in varying intervals between objects.
      // The variation is important, or it is concievable to have a hard to navigate track where it is too predictable.

      // The start position is offset relative 
      // To state the restrictions of our current system:
      // 1. Each theme must have levels at the same y heights.
      // 2. Each theme must have the same number of levels.

      int validMinMax = 0;
      // These sentinels are replaced by the first measured model; validMinMax keeps them from ever
      // being returned.
      float themeMin = float.MaxValue;
      float themeMax = float.MinValue;

      for ( int i = 0; i < possiblePrefabNames.Length; i++ )
      {
         var path = possiblePrefabNames[i];
         if ( string.IsNullOrEmpty( path ) ) continue;

         for ( int j = 0; j < themeNames.Length; j++ )
         {
            var theme = themeNames[j];
            
            GameObject go = ResourceMan.ResMan.Instance.LoadObjectWithTheme<GameObject>( theme, path );
            if ( go )
            {
               CalculateRangeAndOriginFromModel( go, out float z1, out float z2 );

               // Find the min/max across all theme levels
               themeMin = Mathf.Min( themeMin, z1 );
               themeMax = Mathf.Max( themeMax, z2 );
               validMinMax++;
            }
         }
      }

      if ( validMinMax > 0 )
      {
         minpos = themeMin;
         maxpos = themeMax;
      }
      else
      {
         minpos = 0;
         maxpos = 0;
      }
   }

   /// <summary>
   /// Measures the model as placed by the data's spline offset position and rotation, at unit
   /// scale.
   /// </summary>
   public virtual void CalculateRangeAndOriginFromModel( GameObject go, out float minVal, out float maxVal )
   {
      CalculateRangeAndOriginFromModel( go, (Vector3)data.splineOffsetPos, Quaternion.Euler( data.splineOffsetRot ), Vector3.one, out minVal, out maxVal );
   }

   /// <summary>
   /// Mesh bounds and BoxCollider bounds are both taken in the prefab root's space and transformed
   /// by the offset matrix, and their z extents are merged. Inactive children are included.
   /// </summary>
   public static void CalculateRangeAndOriginFromModel( GameObject go, Vector3 pos, Quaternion rot, Vector3 scale, out float minVal, out float maxVal )
   {
      var mat = Matrix4x4.TRS( pos, rot, scale );
      minVal = float.MaxValue;
      maxVal = float.MinValue;
      
      if ( go )
      {
         MeshFilter[] meshes = go.GetComponentsInChildren<MeshFilter>(true);
         
         if ( meshes.Length > 0 )
         {
            Bounds b = GameObject_Bounds.MeshBounds( meshes, mat * go.transform.worldToLocalMatrix );

            minVal = Mathf.Min( minVal, b.min.z );
            maxVal = Mathf.Max( maxVal, b.max.z );
         }
         
         BoxCollider[] colliders = go.GetComponentsInChildren<BoxCollider>(true);
         if ( colliders.Length > 0 )
         {
            Bounds b = GameObject_Bounds.ColliderBounds( colliders, mat * go.transform.worldToLocalMatrix );

            minVal = Mathf.Min( minVal, b.min.z );
            maxVal = Mathf.Max( maxVal, b.max.z );
         }
      }
      
      // If neither meshes nor box colliders were found, the range is 0 to 0. Otherwise it is
      // widened to always contain 0. Example: meshes spanning z 2 to 6 give min 0 and max 6.
      if ( Mathf.Approximately( minVal, float.MaxValue ) && Mathf.Approximately( maxVal, float.MinValue ) )
      {
         minVal = 0;
         maxVal = 0;
      }
      else
      {
         if ( minVal > 0 ) minVal = 0;
         if ( maxVal < 0 ) maxVal = 0;
      }
   }

   /// <summary>
   /// Gizmos need a parent with a reference track, visible gizmos on the layer and globally, and an
   /// active configuration.
   /// </summary>
   protected bool ShouldDrawGizmos()
   {
      if ( parent == null || parent.refTrack == null || visualiser == null || parent.hideGizmos || !IsConfigActive() || TrackSystemHelper.hideTrackGizmos )
      {
         return false;
      }

      // Views marked not selectable in the scene view draw gizmos only when IsSelectedDirectly
      // reports true.
      if ( !m_SelectableInSceneView && !IsSelectedDirectly() ) return false;
      
      return true;
   }

   protected virtual void OnDrawGizmos()
   {
      if ( ShouldDrawGizmos() )
      {
         DrawGizmos( false ) ;
      }
   }

   protected virtual void OnDrawGizmosSelected()
   {
      if ( ShouldDrawGizmos() )
      {
         DrawGizmos( true ) ;
      }
   }

   protected bool IsSelectedDirectly()
   {
      return false;
   }

   /// <summary>
   /// The blue fill is fully transparent unless the object is selected, so unselected objects show
   /// only outlines.
   /// </summary>
   protected virtual void DrawGizmos( bool just_selected )
   {
      Color c;
      if ( just_selected )
      {
         c = new Color( 0, 0, 1, 0.1f );
      }
      else
      {
         c = new Color( 0, 0, 1, 0.0f );
      }

      GetObjectPosition( out var pos, out var rot, out var scale );
      var objmat = Matrix4x4.TRS( pos, rot, scale );

      GameObject modelObj = GetModelPrefab();
      if ( modelObj == null )
      {
         visualiser.DrawGizmos( c, Matrix4x4.TRS( pos, rot, scale ) );
      }
      else
      {
         TrackObjectModel model = modelObj.GetComponent<TrackObjectModel>();

         // With the override set, the box takes its x and y extents from the visualiser's bounds
         // and its length from the model, starting at z 0. Example: an m_boundsLength of 10 puts
         // the centre at z 5, spanning 0 to 10. The gizmo matrix is reset afterwards so later
         // gizmos are unaffected.
         if ( model != null && model.m_overrideModelBounds )
         {
            Gizmos.matrix = Matrix4x4.TRS( pos, rot, scale );
            Vector3 size;
            Vector3 center;

            Bounds visualiserBounds = visualiser.GetModelBounds();
            Vector3 vbc = visualiserBounds.center;
            center = new Vector3( vbc.x, visualiserBounds.center.y, model.m_boundsLength / 2f );
            Vector3 vbs = visualiserBounds.size;
            size = new Vector3( vbs.x, visualiserBounds.size.y, model.m_boundsLength );

            Gizmos.color = c;
            Gizmos.DrawCube( center, size );
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube( center, size );

            Gizmos.matrix = Matrix4x4.identity;
         }
         else
         {
            visualiser.DrawGizmos( c, Matrix4x4.TRS( pos, rot, scale ) );

            if ( ShowModelCollision )
            {
               DrawCollisionGizmos( objmat, model.gameObject, Color.blue );
            }
         }
      }

      GameObject collisionObj = GetCollisionPrefab();

      // The collision prefab is drawn in green when the object is selected directly, or when there
      // is no model prefab, so collision-only objects stay visible.
      if ( ( just_selected && IsSelectedDirectly() ) || GetModelPrefab() == null )
      {
         if ( collisionObj )
         {
            DrawCollisionGizmos( objmat, collisionObj, Color.green );
         }
      }

      if ( just_selected && IsSelectedDirectly() )
      {
         DrawPoolingRangeGizmos();
      }
   }

   /// <summary>
   /// Each pooling bound is turned from a distance along the spline into a spline parameter, and a
   /// flat 5 by 5 square with a labelled handle is drawn there. Example: layerSplineDist 100, min
   /// -3 and max 12 place the squares at distances 97 and 112.
   /// </summary>
   protected void DrawPoolingRangeGizmos()
   {
      var splineTf = FindCachedLocalSpline();

      // Fancy gizmos for object pooling
      float z1 = splineTf.DistanceToTF( data.layerSplineDist + data.poolingRangeMin );
      float z2 = splineTf.DistanceToTF( data.layerSplineDist + data.poolingRangeMax );

      Gizmos.color = new Color( 0, 1, 0, 0.5f );
      Gizmos.matrix = parent.transform.localToWorldMatrix * Matrix4x4.TRS( splineTf.InterpolateFast( z1 ), splineTf.GetOrientationFast( z1 ), Vector3.one );
      Gizmos.DrawCube( Vector3.zero, new Vector3( 5, 5, 0.0f ) );
      TrackLayer.DrawHandle( Gizmos.matrix, parent.transform.up * 5, "entity r:min" );

      Gizmos.matrix = parent.transform.localToWorldMatrix * Matrix4x4.TRS( splineTf.InterpolateFast( z2 ), splineTf.GetOrientationFast( z2 ), Vector3.one );
      Gizmos.DrawCube( Vector3.zero, new Vector3( 5, 5, 0.0f ) );
      TrackLayer.DrawHandle( Gizmos.matrix, parent.transform.up * 5, "entity r:max" );
   }

   /// <summary>
   /// Each collider's world matrix is mapped into the prefab root's space and then through objmat,
   /// so colliders appear where the placed object would be. Fills use a tenth of the given alpha.
   /// Only colliders whose own GameObject is active are drawn, and the gizmo matrix is reset at the
   /// end.
   /// </summary>
   public static void DrawCollisionGizmos( Matrix4x4 objmat, GameObject gameObject, Color c )
   {
      Matrix4x4 mat = objmat;

      Color c2 = new Color( c.r, c.g, c.b, c.a * 0.1f );
      Color c1 = new Color( c.r, c.g, c.b, c.a );

      BoxCollider[] bcs = gameObject.GetComponentsInChildren<BoxCollider>( true );

      foreach ( var bc in bcs )
      {
         if ( bc.gameObject.activeSelf )
         {
            Gizmos.matrix = mat * gameObject.transform.worldToLocalMatrix * bc.transform.localToWorldMatrix;

            Gizmos.color = c2;
            Gizmos.DrawCube( bc.center, bc.size );

            Gizmos.color = c1;
            Gizmos.DrawWireCube( bc.center, bc.size );
         }
      }

      SphereCollider[] scs = gameObject.GetComponentsInChildren<SphereCollider>( true );
      foreach ( var sc in scs )
      {
         if ( sc.gameObject.activeSelf )
         {
            Gizmos.matrix = mat * gameObject.transform.worldToLocalMatrix * sc.transform.localToWorldMatrix;

            Gizmos.color = c2;
            Gizmos.DrawSphere( sc.center, sc.radius );

            Gizmos.color = c1;
            Gizmos.DrawWireSphere( sc.center, sc.radius );
         }
      }

      Gizmos.matrix = Matrix4x4.identity;
   }

   #region Asserts

   /// <summary>
   /// Explicit interface members forward to Unity's own enabled and gameObject.
   /// </summary>
   bool ITrackObjectLayerView.enabled => base.enabled;
   GameObject ITrackObjectLayerView.gameObject => gameObject;

   #endregion
}

/// <summary>
/// Maps each data class to the view component created for it.
/// </summary>
public class TrackObjectLayerViewFactory
{
   private Dictionary<Type, Type> _dataTypeToViewTypeMap;

   public TrackObjectLayerViewFactory()
   {
      _dataTypeToViewTypeMap = new Dictionary<Type, Type>();
      // Dictionary.Add throws on a duplicate key, so each data type can be registered only once.
      Register( typeof( TrackObjectData )       , typeof( TrackObjectLayerView ) );
      Register( typeof( StartObjectData )       , typeof( StartObjectLayerView ) );
      Register( typeof( TriggerObjectData )     , typeof( TriggerObjectLayerView) );
      Register( typeof( MetricTriggerData )     , typeof( MetricTriggerLayerView) );
      Register( typeof( RespawnTriggerData )     , typeof( RespawnTriggerLayerView) );
      Register( typeof( PickupPathData )        , typeof( PickupPathLayerView ) );
      Register( typeof( CameraTrackObjectData ) , typeof( CameraTrackObjectLayerView ) );
   }

   /// <summary>
   /// Created once with the map already filled, when the class is first used.
   /// </summary>
   public static TrackObjectLayerViewFactory Instance = new TrackObjectLayerViewFactory();

   void Register( Type dataType, Type viewType )
   {
      _dataTypeToViewTypeMap.Add( dataType, viewType );
   }

   /// <summary>
   /// The lookup matches the exact runtime type; a subclass of a registered data type that is not
   /// registered itself gets null.
   /// </summary>
   public Type ViewTypeForData( ITrackObjectData data )
   {
      Type viewType;
      if ( _dataTypeToViewTypeMap.TryGetValue( data.GetType(), out viewType ) )
      {
         return viewType;
      }

      return null;
   }

   public ITrackObjectLayerView AddViewForData( GameObject gameObject, ITrackObjectData data )
   {
      Type viewType = ViewTypeForData( data );
      // Adds the mapped view as a component and passes the data through SetData; the base view
      // casts it to TrackObjectData there.
      ITrackObjectLayerView v = (ITrackObjectLayerView)gameObject.AddComponent( viewType );
      v.SetData( data );
      return v;
   }
}
