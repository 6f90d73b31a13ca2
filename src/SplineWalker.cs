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
