/*
 * Pointer that guides toward an egg. Each frame it mirrors the egg's active state and sits at 80%
 * of the viewport width at the egg's screen height. If something lies between the player and the
 * egg, it sits at that hit point instead. It then rotates its pointer child to face the egg.
 */
using UnityEngine;

public class EggGuideHandler : MonoBehaviour {

	public Transform targetEgg;
	public Transform pointer;
	private PlayerControllerScript targetPlayer;

	void Start () {
		targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript>();
	}

	void Update () {
		if (targetEgg) {
			// An inactive GameObject gets no Update calls, so once hidden this stays off until
			// something else reactivates it.
			gameObject.SetActive(targetEgg.gameObject.activeSelf);

			if(targetEgg.gameObject.activeSelf) {

				Vector2 viewportPoint = Camera.main.WorldToViewportPoint (targetEgg.position);
				Vector3 viewportPointLocal = new Vector3 (0.8f, viewportPoint.y, 0);

				Vector3 origin = new Vector3(targetPlayer.transform.position.x, targetPlayer.transform.position.y, -5);
				Vector3 target = new Vector3(targetEgg.transform.position.x, targetEgg.transform.position.y, -5);

				// Both ends are set to z = -5 so the ray stays in one depth plane; the direction
				// passed to Raycast is target minus origin.
				Ray ray = new Ray (origin, target);
				RaycastHit hit;
				Physics.Raycast(ray.origin, target - ray.origin, out hit);

				// If something lies between goose and egg, the pointer moves to the hit point
				// instead; the egg itself and hits past it do not count.
				if(hit.collider != null && hit.collider.transform != targetEgg && Vector3.Distance (origin, hit.point) < Vector3.Distance (origin, target)) {
					viewportPoint = Camera.main.WorldToViewportPoint (hit.point);
					viewportPointLocal = new Vector3 (viewportPoint.x, viewportPoint.y, 0);
				}

				Vector3 viewportToWorldPoint = Camera.main.ViewportToWorldPoint (viewportPointLocal);

				// Keeps the pointer at least 1.5 units left of the egg on x.
				if (targetEgg.position.x - 1.5f <= viewportToWorldPoint.x) {
					this.transform.position = new Vector3 (targetEgg.position.x - 1.5f, viewportToWorldPoint.y, this.transform.position.z);
				} else {
					this.transform.position = new Vector3 (viewportToWorldPoint.x, viewportToWorldPoint.y, this.transform.position.z);
				}

				LookAtTarget ();
			}
		}
	}

	private void LookAtTarget() {
		Vector3 targetPos = (this.targetEgg.position - this.pointer.position);
		float angle = Mathf.Atan2 (targetPos.y, targetPos.x) * Mathf.Rad2Deg;
		pointer.transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
	}
}
