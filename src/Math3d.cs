using UnityEngine;

/// <summary>
/// Geometry helpers of the fight's touch checks.
/// </summary>
public static class Math3d
{
	/// <summary>The point of the segment from a to b nearest to point.</summary>
	public static Vector3 ProjectPointOnLineSegment(Vector3 a, Vector3 b, Vector3 point)
	{
		Vector3 ab = b - a;
		float length = ab.sqrMagnitude;
		if (length < 1e-6f)
			return a;
		float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / length);
		return a + ab * t;
	}
}
