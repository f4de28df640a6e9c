using UnityEngine;

/// <summary>
/// Reads only the upper-left 3x3, which should be a pure rotation. The result is not normalised.
/// </summary>
public static class Matrix44_GetRotation {
    public static float ErrorThreshold = 0.00001f;
     
    public static Quaternion GetRotation(this Matrix4x4 matrix) {
        float m00 = matrix[0, 0];
        float m11 = matrix[1, 1];
        float m22 = matrix[2, 2];

        float w, x, y, z;
        // With a positive trace the sqrt argument is at least 1. Example: identity gives diagonal
        // 3, w4 = 2*sqrt(4) = 4, so w = 1 and x = y = z = 0.
        float diagonal = m00 + m11 + m22;
        if (diagonal > 0)
        {
            float w4 = (Mathf.Sqrt(diagonal + 1f) * 2f);
            w = 0.25f * w4;
            x = (matrix[2, 1] - matrix[1, 2]) / w4;
            y = (matrix[0, 2] - matrix[2, 0]) / w4;
            z = (matrix[1, 0] - matrix[0, 1]) / w4;
        }
        else if (m00 > m11 && m00 > m22)
        {
            float x4 = (Mathf.Sqrt(1f + m00 - m11 - m22) * 2f);
            w = (matrix[2, 1] - matrix[1, 2]) / x4;
            x = 0.25f * x4;
            y = (matrix[0, 1] + matrix[1, 0]) / x4;
            z = (matrix[0, 2] + matrix[2, 0]) / x4;
        }
        else if (m11 > m22)
        {
            float y4 = (Mathf.Sqrt(1f + m11 - m00 - m22) * 2f);
            w = (matrix[0, 2] - matrix[2, 0]) / y4;
            x = (matrix[0, 1] + matrix[1, 0]) / y4;
            y = 0.25f * y4;
            z = (matrix[1, 2] + matrix[2, 1]) / y4;
        }
        else
        {
            float z4 = (Mathf.Sqrt(1f + m22 - m00 - m11) * 2f);
            w = (matrix[1, 0] - matrix[0, 1]) / z4;
            x = (matrix[0, 2] + matrix[2, 0]) / z4;
            y = (matrix[1, 2] + matrix[2, 1]) / z4;
            z = 0.25f * z4;
        }

        Quaternion result = new Quaternion(x, y, z, w);
		return result;
    }


	/// <summary>
	/// Evaluate how far two quaternions are from being equivalent, by comparing the relative
	/// rotation between them with the identity rotation.
	/// </summary>
	/// <param name="a">quaternion a</param>
	/// <param name="b">quaternion b</param>
	/// <returns>An error measure greater than zero.  A result near zero implies that the quaternions are very similar.</returns>
	static float CompareTwoQuats(Quaternion a, Quaternion b) {
		Quaternion Rt = Quaternion.Inverse(a) * b;
		Quaternion Eye = Quaternion.identity;

		// measure how different a from b via a linear approximation,
		// returning the worst component difference.
		return Mathf.Max(
			Mathf.Abs(Rt.x - Eye.x),
			Mathf.Abs(Rt.y - Eye.y),
			Mathf.Abs(Rt.z - Eye.z),
			Mathf.Abs(Rt.w - Eye.w)
			);
	}
}
