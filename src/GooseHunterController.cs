/*
 * Connects the player's collision events to a GooseHunter and drives a net-gun spline walker.
 * Trigger names the player touches make the hunter stand or shoot, and while a shot is pending
 * gunNet follows netGuide in x and y at a fixed z. NetGunFire shows the hunter components and
 * restarts the walker on each call after the first; the walker's spline-end event hides them
 * again.
 */
using UnityEngine;

public class GooseHunterController : MonoBehaviour {

    public SplineWalker netGun;
    public Transform gunNet;
    public Transform netGuide;

    // Disable items for netgun position reset
    public GameObject[] hunterComponents;

    public GooseHunter gooseHunter;
    
    private bool isHunterActive = false;

    /// <summary>
    /// Counts NetGunFire calls; the first leaves the walker as it is, later ones restart it.
    /// </summary>
    private int restartCount = 0;

    private PlayerControllerScript targetPlayer;

    void Start ( ) {
        targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript>();
        targetPlayer.OnPlayerCollisionEnter += new PlayerControllerScript.CollisionEvent (OnPlayerCollisionEnter);
        netGun.OnSplineEnd += new SplineWalker.OnSplineEvent (OnSplineEnd);
    }

    void Update () {
        // Update NetGun's position when it is hunting the goose
        if (gunNet && gooseHunter.IsNetGunTriggered ()) {
            gunNet.position = new Vector3 (netGuide.position.x, netGuide.position.y, -1.6f);
        }
    }

    public void OnPlayerCollisionEnter (string otherName) {
        DebugHelpers.Log ("On player collision enter: " + otherName);
        // Decide what happens while this method is called
        if (otherName == "StandAimTrigger") {
            // Set hunter's standing status
            gooseHunter.StandAim ();
        } else if (otherName == "AimShootTrigger") {
            // Shoot out the net gun
            gunNet.position = new Vector3 (netGuide.position.x, netGuide.position.y, -1.6f);
            gooseHunter.ShootTarget ();
        }
    }

    public void NetGunFire () {
        if (restartCount > 0) {
            netGun.Restart ();
        }
        ToggleHunterComponents (true);
        restartCount ++;
    }

    public void OnSplineEnd () {
        DebugHelpers.Log ("Spline End");
        ToggleHunterComponents (false);
    }
     
    public void ToggleHunterComponents (bool activate) {
        isHunterActive = activate;
        foreach (GameObject hunterComponent in hunterComponents) {
            hunterComponent.SetActive (activate);
        }
    }
}
