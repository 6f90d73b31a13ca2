/*
 * Runs a net-gun hunter that must idle before it can fire. FixedUpdate counts completed Idle loops
 * and becomes ready after three, while the player's x distance decides when to aim and when to
 * shoot. ShootTarget always leaves a shot pending but fires only when ready: it shows the net,
 * sets "shoot" and zeroes the loop count. Update then calls Net.Shoot once, and the net's end
 * event sits the hunter down.
 */
using UnityEngine;

public class GooseHunter : MonoBehaviour {

    public NetShootScript Net;
    private Animator anim;

    private float shootDelay = 0.5f;

    private bool isReady2Shoot = false;
    private bool isNetGunTriggered = false;

    private bool didShootTarget = false;
    private int idlePlayCount = 0;
    private bool isIdleLoopCounted = false;

    // Distance
    private float detectDistance = 24f;
    private float shootDistance = 22f;

    private float shootTime = 0f;

    /// <summary>
    /// Edge flag so Net.Shoot runs once per entry into the Shoot state, not on every frame spent
    /// there.
    /// </summary>
    private bool isShooting = false;

    private PlayerControllerScript targetPlayer;

    private bool isTargetDetected = false;

    void Start () {
        try {
            Net.OnNetShootEnded += new NetShootScript.OnNetEvent(OnNetShootEnded);
            anim = GetComponent<Animator> ();
            
            targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript> ();
        } catch (System.NullReferenceException) {
            // A missing Net or Player tag leaves anim or targetPlayer null: the hunter stops
            // instead of throwing every step, and the error is reported.
            enabled = false;
            throw;
        }
    }
    
    void FixedUpdate () {
        if (!isReady2Shoot) {
            AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo (0);
            if (info.IsName ("GooseHunter.Idle")) {
                // 2 Shoot
                float normalizeTime = (info.normalizedTime % 1f);
                // This window holds for several fixed steps, so each loop is counted once.
                if (normalizeTime >= 0.9f) {
                    if (!isIdleLoopCounted) {
                        isIdleLoopCounted = true;
                        idlePlayCount ++;
                        if (idlePlayCount >= 3) {
                            isReady2Shoot = true;
                            shootTime = Time.time;
                        }
                    }
                } else {
                    isIdleLoopCounted = false;
                }
            }
        }
        
        // A shot left pending before readiness fires here; ready at 10.0, it goes on the first
        // step at or after 10.5.
        if (isNetGunTriggered && Time.time - shootTime >= shootDelay) {
            ShootTarget ();
        }    


        // Get target's distance
        float range = transform.position.x - targetPlayer.transform.position.x;
        if (!isTargetDetected) {
            if (range <= detectDistance) {
                // Calling player
                isTargetDetected = true;
                StandAim ();
            }
        } else {
            if (range <= shootDistance) {
                // Runs every step in range; before readiness it only leaves the shot pending.
                ShootTarget ();
            }

            // Back to idle
            if (range > detectDistance) {
                // Only detection resets; "stand" stays set, and StandAim runs again when the
                // player returns within 24.
                isTargetDetected = false;
            }
        }
    }

    public bool IsNetGunTriggered () {
        return isNetGunTriggered;
    }

    public void StandAim() {
        anim.SetBool ("stand", true);
    }

    public void ShootTarget() {
        isNetGunTriggered = true;
        if (isReady2Shoot) {
            Net.gameObject.SetActive (true);
            anim.SetTrigger ("shoot");
            isReady2Shoot = false;
            isNetGunTriggered = false;
            didShootTarget = true;
            idlePlayCount = 0;
        }
    }

    public void ResetNetGun() {
        isReady2Shoot = false;
        isNetGunTriggered = false;
        didShootTarget = false;
        idlePlayCount = 0;
    }



    void Update () {
        if (anim.GetCurrentAnimatorStateInfo (0).IsName ("GooseHunter.Shoot")) {
            if (!isShooting && Net.gameObject.activeSelf) {
                Net.Shoot ();
            }
            isShooting = true;
        } else {
            isShooting = false;
        }
    }

    public void OnNetShootEnded () {
        anim.SetTrigger ("sit_down");
        Net.gameObject.SetActive (false);
    }
}
