/*
 * Grows the net with the Net.Shoot animation and raises OnNetShootEnded once per Shoot call, when
 * the animation passes 80 percent; outside that state the net has zero scale.
 */
using UnityEngine;

public class NetShootScript : MonoBehaviour {

	private Animator animator;
	private bool isShooting;
	private float baseScale = 0.12f;

	public delegate void OnNetEvent ();

	public event OnNetEvent OnNetShootEnded;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
		transform.localScale = new Vector3 (0f, 0f, 0f);
	}
	
	// Update is called once per frame
	void Update () {
		float toScale = 0f;

		AnimatorStateInfo currState = animator.GetCurrentAnimatorStateInfo (0);

		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Net.Shoot")) {
			float normalizedTime = currState.normalizedTime % 1;
			// Example: at 0.5 of the loop the scale is 0.12 × 0.55 = 0.066; from 0.95 on it is
			// capped at 0.12.
			toScale = baseScale * (normalizedTime + 0.05f);

			if (toScale > baseScale) {
				toScale = baseScale;
			}

			if (normalizedTime > 0.80f) {
				if (isShooting) {
					// The caught exception covers an event with no subscribers.
					try {
						OnNetShootEnded();
					}catch(System.NullReferenceException) {
					}
				}

				isShooting = false;
			}
		}

		transform.localScale = new Vector3 (toScale, toScale, toScale);
	}

	public void Shoot() {
		isShooting = true;
		animator.SetTrigger ("shoot");
	}
}
