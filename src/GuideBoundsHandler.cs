/*
 * Each frame, places this object at a fixed viewport offset from the Player-tagged object by
 * mapping the player's position to viewport space, shifting it toward the chosen side and mapping
 * it back to world space.
 */
using UnityEngine;

public class GuideBoundsHandler : MonoBehaviour {
	public enum Position_T {TOP, RIGHT, BOTTOM};

	public Position_T position;

	private PlayerControllerScript targetPlayer;

	// Use this for initialization
	void Start () {
		targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript> ();
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 p = Camera.main.WorldToViewportPoint (targetPlayer.transform.position);
		Vector3 c = Vector3.zero;

		if (position == Position_T.TOP) {
			// Offsets are viewport fractions, so they scale with screen size rather than world
			// units.
			c = Camera.main.ViewportToWorldPoint (new Vector3 (p.x, p.y + 0.2f, 0));
		} 
		else if (position == Position_T.RIGHT) {
			c = Camera.main.ViewportToWorldPoint (new Vector3 (p.x + 0.15f, p.y, 0));
		}
		else if (position == Position_T.BOTTOM) {
			c = Camera.main.ViewportToWorldPoint (new Vector3 (p.x, p.y - 0.15f, 0));
		}

		transform.position = new Vector3 (c.x, c.y, -5f);
	}
}
