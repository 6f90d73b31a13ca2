/*
 * Effect object that, once given a target, copies the target's x and y each frame while keeping
 * its own depth. It destroys itself when the target is destroyed or deactivated.
 */
using UnityEngine;

public class EggFxFollowEgg : MonoBehaviour {

	private Transform attachTo;
	private bool withTarget;

	void Start() {
		this.gameObject.SetActive (true);
	}
	
	void Update () {
		if (this.withTarget) {
			if (this.attachTo == null || !this.attachTo.gameObject.activeSelf) {
				Destroy (this.gameObject);
				return;
			} else {
				Vector3 _pos = this.attachTo.transform.position;
				this.transform.position = new Vector3(_pos.x, _pos.y, this.transform.position.z);
			}
		}
	}

	// SET TARGET
	public void AttachedTo(Transform target) {
		this.attachTo = target;
		this.withTarget = true;
	}

}
