/*
 * Every frame, tells the physics engine to ignore collisions between each active collider in
 * Group1 and each active one in Group2, so colliders that become active later are covered on the
 * next frame.
 */
using UnityEngine;

public class PreventCollisionsHandler : MonoBehaviour {

	public Collider[] Group1;
    public Collider[] Group2;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        foreach(Collider collider1 in Group1)
        {
            if (collider1.gameObject.activeSelf)
            {
                foreach (Collider collider2 in Group2)
                {
                    if (collider2.gameObject.activeSelf)
                    {
                        Physics.IgnoreCollision(collider1, collider2, true);
                    }
                }
            }
        }

	}
}
