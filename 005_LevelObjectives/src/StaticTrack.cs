/*
 * Builds a static track piece from a StaticTrackRef. Create makes a GameObject holding this
 * component and initializes it. BuildPassInstance clones the reference under this transform and
 * refreshes the connected splines. GetConnectionPosRot maps a reference connection point into
 * instance space. When a reference is set but no instance exists, DrawGizmos draws a box around
 * the reference's spline control points, moved to this track's position.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StaticTrack : TrackBase
{
  static public new StaticTrack Create()
  {
    var instance = new GameObject("StaticTrack").AddComponent<StaticTrack>();
    instance.Initialize();
    return instance;
  }

  public StaticTrackRef staticReference {
    get { return (StaticTrackRef)reference; }
  }

  public StaticTrackRef staticInstance {
    get { return (StaticTrackRef)instance; }
  }

  protected override TrackRefBase BuildPassInstance()
  {
    // Instantiate copies the reference; the copy is set at zero local offset so its layout follows
    // this track's transform.
    StaticTrackRef instance = GameObject.Instantiate(staticReference);
    instance.transform.parent        = transform;
    instance.transform.localPosition = Vector3.zero;
    instance.transform.localRotation = Quaternion.identity;
    // Copies the reference name, replacing the "(Clone)" suffix Unity adds on instantiation.
    instance.name                    = staticReference.name;

    List<TrackRefSpline> splines = new List<TrackRefSpline>();

    instance.FindConnectedAlignmentSplines(ref splines, true);
    instance.FindConnectedLaneSplines(ref splines, true);

    // Rebuilds each collected alignment and lane spline right away, so the instance splines are
    // ready as soon as this returns.
    for (int i = 0; i < splines.Count; ++i) {
      splines[i].RefreshImmediately();
    }

    return instance;
  }

  void SetWorldReference(Transform result, Transform pos, Transform source, Transform target)
  {
    // Places result at pos, offset by the world-space gap from target to source, with the
    // source-relative-to-target rotation applied before pos.rotation.
    Vector3 relPos = source.position - target.position;
    Quaternion relRot = Quaternion.Inverse(target.rotation) * source.rotation;

    result.position = pos.position + relPos;
    result.rotation = relRot * pos.rotation;
  }

  public override void GetConnectionPosRot(TrackConnectionDirection direction, int index, out Vector3 pos, out Quaternion rot)
  {
    // index selects from the reference's inputs or outputs, depending on direction.
    Transform refTransform = (direction == TrackConnectionDirection.Input)
      ? reference.inputs[index].alignmentSplineCP.transform
      : reference.outputs[index].alignmentSplineCP.transform;

    Matrix4x4 refToInstance = GetReferenceToInstanceMatrix();
    // The reference's world point is mapped into instance space, and its rotation is turned by the
    // matrix's rotation part.
    pos = refToInstance.MultiplyPoint(refTransform.position);
    rot = refToInstance.GetRotation() * refTransform.rotation;
  }

  protected override void DrawGizmos(bool selected)
  {
    base.DrawGizmos(selected);

    if (reference && !HasInstance()) {
      // A new Bounds has zero size at the origin, so the first point sets the centre; otherwise
      // the box would always stretch to include the origin.
      bool              first = true;
      Bounds            bounds = new Bounds();
      List<TrackRefSpline> splines = new List<TrackRefSpline>();
      reference.FindAllConnectedSplines(ref splines, true);
      foreach (TrackRefSpline spline in splines) {
        if (spline == null)
          continue;

        foreach (CurvySplineSegment p in spline.ControlPoints) {
          if (first) {
            bounds.center = p.Position;
            first = false;
          } else {
            bounds.Encapsulate(p.Position);
          }
        }
      }
      // Moves the box from the reference's world position to this track's position, keeping its
      // offset.
      bounds.center = transform.position + bounds.center - reference.transform.position;

      if (selected) {
        Gizmos.color = new Color(1.0f, 1.0f, 1.0f);
      } else {
        Gizmos.color = new Color(0.75f, 0.75f, 0.75f);
      }

      Gizmos.DrawWireCube(bounds.center, bounds.size);
    }
  }
}
