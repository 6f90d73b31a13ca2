/*
 * Lights the indicator while the player touches this object and turns it off 0.3 seconds after the
 * event that lit it. On first contact it also moves the player's bump-collider body to the contact
 * point and pushes it toward the player.
 */
using UnityEngine;

public class SceneCollisionIndicator : MonoBehaviour {

    public GameObject indicator;
    float blinkDelay = 0.3f;

    PlayerControllerScript targetPlayer;
    bool isColliding;
    float blinkStart;
    Rigidbody bumpPusher;

	// Use this for initialization
	void Start () {
        targetPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControllerScript>();

        if(targetPlayer.GetBumpCollider())
        {
            bumpPusher = targetPlayer.GetBumpCollider().GetComponent<Rigidbody>();
        }
	}
	
	// Update is called once per frame
	void Update () {
        if(!bumpPusher && targetPlayer.GetBumpCollider())
        {
            // Retries every frame until the player has its bump collider.
            bumpPusher = targetPlayer.GetBumpCollider().GetComponent<Rigidbody>();
        }

        if(isColliding)
        {
            if ((Time.time - blinkStart) >= blinkDelay)
            {
                isColliding = false;
                indicator.SetActive(isColliding);
            }
        }
	}

    void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.tag == "Player")
        {
            blinkStart = Time.time;
            isColliding = true;
            indicator.SetActive(isColliding);

     
            if(bumpPusher)
            {
                // The body is kinematic while it is moved, then dynamic again so that AddForce
                // acts on it.
                bumpPusher.isKinematic = true;

                Vector3 bumpPos = bumpPusher.transform.position;
                Vector3 contactPoint = col.contacts[0].point;
                bumpPusher.transform.position = new Vector3(contactPoint.x, contactPoint.y, bumpPos.z);

                // Example: with the body moved to a contact at (2, 0) and the player at (0, 0) on
                // the same z, the force is (−10, 0, 0).
                Vector3 forceDir = targetPlayer.transform.position - bumpPusher.transform.position;
                bumpPusher.isKinematic = false;
                bumpPusher.mass = 1;
                bumpPusher.AddForce(forceDir * 5);
            }
        }
    }

    void OnCollisionStay(Collision col)
    {
        // While contact lasts, this relights the indicator after Update turns it off, so it blinks
        // with a 0.3-second on period.
        if (col.gameObject.tag == "Player" && !isColliding)
        {
            blinkStart = Time.time;
            isColliding = true;
            indicator.SetActive(isColliding);

        }

    }
}
