/*
 * Makes an obstacle that tracks its distance to a target player and reacts to contact with the
 * player or an object named GooseCollider. On contact it pauses its SplineWalker, moves the
 * player's bump sphere to the hit point, pushes it toward the player and resumes walking after 0.4
 * real seconds. Distance is measured from this position raised by positionOffset.y and cached each
 * frame for KabugPathScript.
 */
using UnityEngine;
using System.Collections;

public class KabugScript : MonoBehaviour {

    private Animator animator;
    private UnityEngine.Animation animation;

    public bool childActor;
    public Transform target;

    // Expected target's position offset
    public Vector3 positionOffset = Vector3.zero;

    private bool targetCaptured = false;
    /// <summary>
    /// Starts large so distance checks read as far away before the first Update.
    /// </summary>
    private float targetDistance = 1000f;
    
    private SplineWalker walker;
    private PlayerControllerScript targetPlayer;
    
    private Rigidbody bumpPusher;

    // Use this for initialization
    void Start () {
        if (!childActor) {
            animator = GetComponent<Animator> ();
        } else {
            animator = transform.GetChild (0).gameObject.GetComponent<Animator> ();
        }
        
        walker = GetComponent<SplineWalker> ();

        targetPlayer = target.gameObject.GetComponent<PlayerControllerScript> ();
        if (targetPlayer.GetBumpCollider ()) {
            bumpPusher = targetPlayer.GetBumpCollider ().GetComponent<Rigidbody> ();
        }
	}
    
    void Update () {
        // Update target distance
        Vector3 position = transform.position;
        position.y += positionOffset.y;
        targetDistance = Vector3.Distance (position, target.position);

        if (bumpPusher == null) {
            // The bump sphere may not exist yet when Start runs, so the lookup is repeated here
            // until it succeeds.
            bumpPusher = targetPlayer.GetBumpCollider ().GetComponent<Rigidbody> ();
        }
    }

    public float getTargetDistance () {
        return targetDistance;
    }

    public Vector3 getTargetPosition () {
        return target.position;
    }

    public IEnumerator moveAfterRealSeconds ( float delay ) {
        // Real time, so the pause lasts 0.4 s even if Time.timeScale is changed.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + delay) {
            yield return null;
        }
        walker.pause = false;
    }


    void OnCollisionEnter (Collision other) {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider") {
            walker.pause = true;
            
            if (bumpPusher) {
                // Made kinematic while moved onto the first contact point (keeping its z), then
                // dynamic again so the force applies.
                bumpPusher.isKinematic = true;
                
                Vector3 pos = bumpPusher.transform.position;
                Vector3 cPos = other.contacts[0].point;
                bumpPusher.transform.position = new Vector3 (cPos.x, cPos.y, pos.z);
                
                // Not normalized, so the push grows with distance: 0.5 units from the player gives
                // a force of 15.
                Vector3 dirForce = targetPlayer.transform.position - bumpPusher.transform.position;
                
                bumpPusher.isKinematic = false;
                bumpPusher.mass = 1f;
                bumpPusher.AddForce (dirForce * 30f );
            }
            
            StartCoroutine (moveAfterRealSeconds (0.4f));
        }
    }
}
