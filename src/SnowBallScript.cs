/*
 * On its first collision, a snowball spawns its impact effect at the first contact point with the
 * ball's rotation. The effect is enlarged by .22 on each axis and gets DestroyByTime. The ball is
 * then deactivated and destroyed.
 */
using UnityEngine;

public class SnowBallScript : MonoBehaviour {

    public GameObject snowBallEffect;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision col)
    {
        Debug.Log("Collide With: " + col.gameObject.name);

        Vector3 hitPos = col.contacts[0].point;
                
        GameObject spawn = (GameObject)Instantiate(
                            snowBallEffect,
                            hitPos,
                            transform.rotation
        );

        spawn.AddComponent<DestroyByTime>();

        spawn.transform.localScale += new Vector3(.22f, .22f, .22f);

        spawn.SetActive(true);

        gameObject.SetActive(false);

        Destroy(gameObject);
        Destroy(this);
    }

    void OnCollisionStay(Collision col)
    {
    }

    void OnCollisionExit(Collision col)
    {
    }
}
