using UnityEngine;

/// <summary>
/// A path of cubic Bezier curves joined end to end: points 0-3 make the first curve, 3-6 the next,
/// and so on. Points are in the spline's local space.
/// </summary>
public class BezierSpline : MonoBehaviour {

	public Vector3[] points;

	/// <summary>
	/// The world position at t, from 0 (the first point) to 1 (the last point).
	/// </summary>
	public Vector3 GetPoint (float t) {
		int curveCount = (points.Length - 1) / 3;
		int i;
		if (t >= 1f) {
			t = 1f;
			i = (curveCount - 1) * 3;
		} else {
			t = Mathf.Clamp01 (t) * curveCount;
			i = (int)t;
			t -= i;
			i *= 3;
		}
		float u = 1f - t;
		Vector3 local = points[i] * (u * u * u) + points[i + 1] * (3f * u * u * t) + points[i + 2] * (3f * u * t * t) + points[i + 3] * (t * t * t);
		return transform.TransformPoint (local);
	}
}
