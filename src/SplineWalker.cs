using UnityEngine;

/// <summary>
/// How a walker follows a path: once, repeating, or back and forth.
/// </summary>
public enum SplineWalkerMode {
	Once,
	Loop,
	PingPong
}

public enum BezierControlPointMode {
    Free,
    Aligned,
    Mirrored
}

/// <summary>
/// Moves its object along a spline over duration seconds, once, looping or back and forth. pause
/// holds it where it is; OnSplineEnd is raised each time a walk reaches an end.
/// </summary>
public class SplineWalker : MonoBehaviour {

	public BezierSpline spline;
	public float duration = 1f;
	public SplineWalkerMode mode;
	public bool pause;

	public delegate void OnSplineEvent ();
	public event OnSplineEvent OnSplineEnd;

	private float progress;
	private bool goingForward = true;
	private bool ended;

	void Update () {
		if (pause || ended) {
			return;
		}

		if (goingForward) {
			progress += Time.deltaTime / duration;
			if (progress > 1f) {
				if (mode == SplineWalkerMode.Once) {
					progress = 1f;
					ended = true;
				} else if (mode == SplineWalkerMode.Loop) {
					progress -= 1f;
				} else {
					progress = 2f - progress;
					goingForward = false;
				}
				RaiseSplineEnd ();
			}
		} else {
			progress -= Time.deltaTime / duration;
			if (progress < 0f) {
				progress = -progress;
				goingForward = true;
				RaiseSplineEnd ();
			}
		}

		transform.position = spline.GetPoint (progress);
	}

	/// <summary>
	/// Takes the walker back to the spline's start and walks again.
	/// </summary>
	public void Restart () {
		progress = 0f;
		goingForward = true;
		ended = false;
		transform.position = spline.GetPoint (0f);
	}

	private void RaiseSplineEnd () {
		if (OnSplineEnd != null) {
			OnSplineEnd ();
		}
	}
}
