/*
 * Runs a bear enemy from its horizontal distance to the player: an alert trigger when the player
 * nears, throwing in a middle band and melee up close. OnFixedUpdate sets Animator triggers and
 * the throw1 or throw2 bool. The playback callbacks take the animation position as a percentage;
 * they show the held object, throw one copy per animation and end the throw cycle. Colliders in
 * boxColliders are switched off during throws and on during melee.
 */
using UnityEngine;

public class BearScript : AniMatrixBehaviour {
	public bool childActor;

	private bool isFromThrowAnim = false;

	private bool isThrowing = false;

	public enum ThrowType_E { up, down };
	public ThrowType_E throwType = ThrowType_E.down;

	public GameObject[] throwableObjects;
	/// <summary>
	/// Never reassigned here, so the first entry of throwableObjects is the one held and cloned.
	/// </summary>
	private int currentThrowableObjectIndex;

	public float throwInterval = 3f;
	private float throwTime;
	private bool canThrow;
	private bool isAlerted;

	private GameObject targetPlayer;

    private float throwTriggerDistance = 16f;

    public Collider[] boxColliders;

	private Animator animator;
    
	private bool isThrowAnimEnd = true;

	public override void OnStart() {
		if (!childActor) {
			animator = GetComponent<Animator>();
		}
		else {
			animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
		}

        targetPlayer = GameObject.FindGameObjectWithTag ("Player");

		throwableObjects [currentThrowableObjectIndex].SetActive (false);
	}

	public override void OnFixedUpdate() {
		// Positive while the player is to the bear's left; negative once the player passes to the
		// right.
		float distToPlayer = transform.position.x - targetPlayer.transform.position.x;
		float distPlayerYPos = targetPlayer.transform.position.y - transform.position.y;	

		// The alert clears beyond 19 units but fires only within 18, so small moves near the edge
		// do not retrigger bangon.
		if (distToPlayer > throwTriggerDistance + 3) {
			isAlerted = false;
		}

		if (!isAlerted && distToPlayer < throwTriggerDistance + 2) {

			animator.SetTrigger ("bangon");						

			isAlerted = true;

            Debug.Log("Bear bangon");

			return;
		}
		
		// Outside the 6 to 16 unit throw band, any throw in progress is cancelled by clearing the
		// bool and hiding the held object. Coming within 6 sets isFromThrowAnim, so the next step
		// repeats that cancel.
		if (distToPlayer > throwTriggerDistance || distToPlayer < 6) {			
			if (isFromThrowAnim) {
				// Auto Fix
				if (throwType == ThrowType_E.down) {
					animator.SetBool ("throw1", false);
				}
				else if (throwType == ThrowType_E.up) {
					animator.SetBool ("throw2", false);
				}

				throwableObjects [currentThrowableObjectIndex].SetActive (false);
				
				isFromThrowAnim = false;			
			}
			else if(distToPlayer < 6){
				isFromThrowAnim = true;
			}

			// melle attack
			if (distToPlayer < 6 && distToPlayer > 1.5f) {				
				// Within the 1.5 to 6 unit melee band, palak2x fires when the player is less than
				// 6 units above the bear; otherwise lumpat fires within 3 units.
				if (distPlayerYPos < 6) {					
					animator.SetTrigger ("palak2x");
				}
				else if(distToPlayer < 3){				
					animator.SetTrigger ("lumpat");					
				}
			}
								
			return;
		}
					
		if (throwInterval > 0) {
			// A throw is allowed once every throwInterval seconds, or at once the first time;
			// canThrow stays set until a callback passes 90 percent.
			if (throwTime == 0 || (Time.time - throwTime) >= throwInterval) {
				throwTime = Time.time;

				canThrow = true;
			}
			
			if (canThrow) {
				if (throwType == ThrowType_E.down) {
					animator.SetBool ("throw1", true);
				}
				else if (throwType == ThrowType_E.up) {
					animator.SetBool ("throw2", true);
				}
			}
			else {
				// Between throws, the bool is cleared only after the last throw animation has
				// ended.
				if (isThrowAnimEnd) {
					// Auto Fix
					if (throwType == ThrowType_E.down) {
						animator.SetBool ("throw1", false);
					}
					else if (throwType == ThrowType_E.up) {
						animator.SetBool ("throw2", false);
					}
				}

				return;
			}
		}
	}

	public void OnPulotHaboy(float playbackRate) {		
		EnableColliders (false);
		isThrowAnimEnd = false;		
	
		// From 40 to 60 percent the held object shows, from 75 to 90 one copy is thrown
		// (isThrowing guards it), and past 90 the cycle resets so the next interval can throw.
		if(playbackRate >= 40 && playbackRate <= 60) {
			throwableObjects [currentThrowableObjectIndex].SetActive (true);
		}	
		else if (playbackRate >= 75 && playbackRate <= 90) {			
			if (!isThrowing) {
				ThrowObject (1);
			}
		}
		else if (playbackRate > 90) {
            canThrow = false;
            isThrowing = false;
			isThrowAnimEnd = true;
		}

		isFromThrowAnim = true;
    }

	public void OnPulotHaboyBabaw(float playbackRate) {		
		EnableColliders (false);
		isThrowAnimEnd = false;
		
		// The same windows as OnPulotHaboy, except that exactly 90 falls in neither the throw
		// range nor the reset range.
		if(playbackRate >= 40 && playbackRate <= 60) {
			throwableObjects [currentThrowableObjectIndex].SetActive (true);
		}	
		else if (playbackRate >= 75 && playbackRate < 90) {			
			if (!isThrowing) {
				ThrowObject (2);
			}
		}
		else if (playbackRate > 90) {
			canThrow = false;
			isThrowing = false;
			isThrowAnimEnd = true;
		}
		
		isFromThrowAnim = true;
	}
		
    public void OnMelleAttack(float playbackRate)
    {
        EnableColliders(true);
    }

	public void OnTulogMode(float playbackRate) {		
        // Early in the sleep animation the alert clears, so bangon can fire on the next approach.
        if (playbackRate < 40 && isAlerted) {
            isAlerted = false;
        }
	}

	private void EnableColliders(bool _enabled)
	{
		foreach (Collider boxCollider in boxColliders)
		{
			boxCollider.enabled = _enabled;
		}
	}

	public override void OnUpdate() {

    }

	// objType = 1 (lower), 2 (upper)
	private void ThrowObject(int objType) {
		// get the already loaded throwable asset
		if(throwableObjects.Length == 0) {
			return;
		}
		                    	
		GameObject spawn = (GameObject) Instantiate (
			throwableObjects[currentThrowableObjectIndex],
			throwableObjects[currentThrowableObjectIndex].transform.position,
			throwableObjects[currentThrowableObjectIndex].transform.rotation
		);

		spawn.AddComponent<DestroyByTime>();

		spawn.transform.localScale += new Vector3(.2f, .2f, .2f);

		spawn.SetActive (true);

		Rigidbody rBspawn = spawn.GetComponent<Rigidbody>();
		rBspawn.isKinematic = false;
            	
		// get player current position
		float distToPlayer = transform.position.x - targetPlayer.transform.position.x;
		
		Vector3 vPlayer = targetPlayer.transform.position;
		
		float throwForce = 6;

		// At under 6 units the aim point moves one unit further left.
		if (distToPlayer < 6) {
			vPlayer.x -= 1;
		}

		// The aim point is scaled from the bear toward a point above the player: with the bear at
		// (20, 4, 0) and the player at (10, 0, 0) it is (15, 14.5, 0).
		Vector3 aimTo = transform.position + (new Vector3(vPlayer.x, vPlayer.y + 25, vPlayer.z) - transform.position) * .5f;
		if (objType == 2) {
			aimTo = transform.position + (new Vector3(vPlayer.x, vPlayer.y + 65, vPlayer.z) - transform.position) * .6f;
			throwForce = 8;
		}
		
		// Force is the offset from the spawn to the aim point times throwForce: aiming at (15,
		// 14.5, 0) from a spawn at (20, 6, 0) gives (-5, 8.5, 0) * 6 = (-30, 51, 0).
		Vector3 forceVector = aimTo - spawn.transform.position;

        rBspawn.mass = .5f;
        rBspawn.AddForce(forceVector * throwForce);

		isThrowing = true;

		// Only the flying copy stays visible, and isThrowing blocks another throw until a callback
		// passes 90 percent.
		throwableObjects[currentThrowableObjectIndex].SetActive(false);
	}
}
