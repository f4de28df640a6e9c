/*
 * Reference layout for static track pieces. CreateTrackPiece makes a StaticTrack bound to this
 * reference. An output can join an input only when the two connection points are symmetrical.
 * Validation adds a rule: every input and output alignment control point must have a yaw, relative
 * to this transform, that is a multiple of 45 degrees.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StaticTrackRef : TrackRefBase
{
  static public void Create()
  {
    TrackRefBase.Create<StaticTrackRef>("StaticTrackRef");
  }

  public override bool CanConnectOutputTo(int outputIndex, TrackRefBase other, int inputIndex)
  {
    return TrackRefConnectionPoint.AreConnectionsSymetrical(outputs[outputIndex], other.inputs[inputIndex]);
  }

  public override bool ValidateSetupForReference(bool showErrors = true)
  {
    bool success = base.ValidateSetupForReference(showErrors);

    List<TrackRefConnectionPoint>[] pointCollections = { this.inputs, this.outputs };
    foreach (var collection in pointCollections) {
      foreach (var point in collection) {
        // Yaw of the control point relative to this object, reduced modulo 45; a multiple of 45
        // leaves a remainder near 0 or near 45.
        float AngleOffset = (Quaternion.Inverse(transform.rotation) * point.alignmentSplineCP.transform.rotation).eulerAngles.y % 45.0f;
        // E.g. a yaw of 90 gives 0 and passes, 44.99995 gives min(44.99995, 0.00005) and passes,
        // and 30 gives min(30, 15) = 15 and fails.
        if (Mathf.Min(Mathf.Abs(AngleOffset), 45.0f - Mathf.Abs(AngleOffset)) > 0.0001) {
          if (showErrors) {
            Debug.LogError("Offset snapping must be a multiple of 45.0f", point.alignmentSplineCP.gameObject);
          }
          // The loop goes on after a failure, so every misaligned point is logged.
          success = false;
        }
      }
    }

    return success;
  }

  public override TrackBase CreateTrackPiece()
  {
    var instance = StaticTrack.Create();
    instance.SetReference(this);
    return instance;
  }
}
