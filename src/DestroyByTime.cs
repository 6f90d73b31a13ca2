using UnityEngine;

/// <summary>
/// Destroys its object once its lifetime has passed, so spawned throwables and effects clean up.
/// </summary>
public class DestroyByTime : MonoBehaviour {

	public float lifetime = 5f;

	void Start () {
		Destroy (gameObject, lifetime);
	}
}
