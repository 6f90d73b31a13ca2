/*
 * Blinks a hint object by flipping its active state every two seconds of scaled game time, with
 * its animator slowed to speed 0.8.
 */
using UnityEngine;

public class CollisionHintsHandler : MonoBehaviour {

	public GameObject hintObject;

	private float timeStart;
	private float toggleDelay = 2.0f;

	void Start () {
	
		this.timeStart = Time.time;

		if (this.hintObject) {
			this.hintObject.GetComponent<Animator> ().speed = 0.8f;
		}

	}
	
	void Update () {
		if ((Time.time - this.timeStart) >= this.toggleDelay) {
			this.timeStart = Time.time;

			if (this.hintObject) {
				if(this.hintObject.activeSelf) {
					this.hintObject.SetActive (false);
				}else {
					this.hintObject.SetActive (true);
				}
			}
		}
	}

}
