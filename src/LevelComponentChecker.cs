/*
 * Makes sure this object carries an InGameUIHandler at Awake, adding one when missing.
 */
using UnityEngine;

public class LevelComponentChecker : MonoBehaviour {

	static InGameUIHandler gameHandler; 

	// Use this for initialization
	void Awake () {
		gameHandler = gameObject.GetComponent<InGameUIHandler> ();

		if (gameHandler == null) {
			gameHandler = gameObject.AddComponent<InGameUIHandler> ();
		}
	}
}
