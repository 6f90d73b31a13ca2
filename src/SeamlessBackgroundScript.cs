/*
 * Scrolls this object left each frame in proportion to the player's forwardSpeedOffset. It skips
 * paused frames, frames where that speed is zero or less, and, with holdOnGameplay, frames after
 * the game has started.
 */
using UnityEngine;

public class SeamlessBackgroundScript : MonoBehaviour {

    InGameLevelController gameController;
    PlayerControllerScript targetPlayer;
    public float speedOffset = 0.02f;
    public bool holdOnGameplay = false;

	// Use this for initialization
	void Start () {
        gameController = GameObject.Find("InGameLevelController").GetComponent<InGameLevelController>();
        targetPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControllerScript>();
	}
	
	// Update is called once per frame
	void Update () {

        if (Time.timeScale == 0)
        {
            return;
        }

        if(holdOnGameplay)
        {
            if (gameController.IsGameStarted())
            {
                return;
            }
        }
        
        float forwardSpeed = targetPlayer.forwardSpeedOffset;

        if(forwardSpeed > 0)
        {
            Vector3 pos = transform.position;

            // Example: speedOffset 0.02 and forward speed 10 move it 0.02 × 5 = 0.1 units per
            // frame.
            pos.x = pos.x - (speedOffset * (forwardSpeed / 2));

            transform.position = pos;
        }

	}
}
