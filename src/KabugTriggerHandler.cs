/*
 * When the player or the goose collider enters this trigger, moves each listed path ahead of the
 * trigger and restarts the model that walks it.
 */
using UnityEngine;

public class KabugTriggerHandler : MonoBehaviour {

	[System.Serializable]
	public struct KABUG_T {
		public Transform model;
		public Transform path;
	}

	public KABUG_T[] targetKabugs;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider") {
			foreach (KABUG_T kabug in targetKabugs) {
				Vector3 triggerPosition = transform.position;
				Vector3 pathPosition = kabug.path.transform.position;

				// Path x becomes trigger x plus 20 to 25, keeping its y and z.
				kabug.path.transform.position = new Vector3 (triggerPosition.x + Random.Range (20f, 25f), pathPosition.y, pathPosition.z);
				kabug.model.gameObject.GetComponent<SplineWalker> ().Restart ();
			}

			DebugHelpers.Log ("Kabug trigger entered");
		}
	}
}
