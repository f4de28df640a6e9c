/*
 * Runs in edit mode as a tester that moves a target track builder to the node nearest this object
 * every frame. It then asks the builder to update all its layers around the object's travel in
 * that node, using the inspector radii. Gizmos draw the object, a ray to its nearest lane point,
 * and the object and asset radii around that point.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackBuilderRangeTester : MonoBehaviour
{
    public TrackBuilder target;
    public float objectRadius;
    public float assetRadius;

    void Start(){
        
    }

    void Update(){
        if (target){
            // The asset radius is clamped into 0..objectRadius, so an asset radius of 50 with an
            // object radius of 30 gives 30; the platform and clamped radii always get the same
            // value.
            float clampedAssetRadius = (Mathf.Clamp(assetRadius, 0, objectRadius));
            float platformAssetRadius = (Mathf.Clamp(assetRadius, 0, objectRadius));
            float objRadius = objectRadius;
            float gfxObjRadius = objectRadius;

            ClosestSplineResult closestResult;
            target.SetCurrentNode(target.FindClosestNodeOnLanes(transform.position, out closestResult), int.MaxValue);
            // Only updates when a node was found; the hit's spline picks the cached baked spline,
            // so the hit TF can be turned into a world position and then into travel within the
            // node.
            if((target.currentNode != null)){
                ICurvyBaked track = target.currentNode.trackInstance.GetCachedSpline(closestResult.spline);
                float playerDist = target.currentNode.GetApproximateTravelInTrack(track.Interpolate(closestResult.tf));
                target.UpdateFromCurrentNode(playerDist, TrackNode.LayerMgrFlags.All, platformAssetRadius, clampedAssetRadius, objRadius, gfxObjRadius);
            }
        }
    }
    

    void OnDrawGizmos(){
        DrawGizoState(false);
    }
    void OnDrawGizmosSelected(){
        DrawGizoState(true);
    }
    void DrawGizoState(bool isSelected){
        Gizmos.matrix = Matrix4x4.identity;

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 2);

        Vector3 rangeCenter = transform.position;
        if (target != null){
            ClosestSplineResult closestBaseHit;
			target.FindClosestNodeOnLanes(transform.position, out closestBaseHit);
			if(closestBaseHit.HasResult()){
				// Without a hit, both spheres stay centred on the object itself.
				rangeCenter = closestBaseHit.spline.InterpolateFast(closestBaseHit.tf);
                Gizmos.color = Color.yellow;
                Gizmos.DrawRay(transform.position, rangeCenter - transform.position);
			}
        }
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(rangeCenter, objectRadius);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(rangeCenter, assetRadius);

        Gizmos.matrix = Matrix4x4.identity;
    }
}
