/*
 * Keeps the balloon drifting above and ahead of the tagged player. Every frame it eases toward a
 * point made of the player's position plus a fixed horizontal gap and a random offset. At random
 * intervals it picks a new offset from the small tables. Start must find the main camera's
 * controller and the Player-tagged object before Update runs.
 */
using UnityEngine;

public class AirBallonScript : MonoBehaviour 
{
	private InGameLevelController gameController;		
	private PlayerControllerScript targetPlayer;		

	public bool holdOnGameplay;

	private float delayTime;
	private float[] randXPos = new float[]{2f,-1f,4f,3f,0f};
	private float[] randYPos = new float[]{1.5f,2.5f,-2f,4f,2f};
	private float[] randDelayTimes = new float[]{2f,4f,6f,3f,5f};
	private float playerDistance;

	private Vector3 playerLastPosition;
	private float lastPositionY;

	private Vector3 newPosition;
	private float newPositionX;
	private float newPositionY;
	private float stepX;
	private float stepY;
	public float speedOffset = 0.02f;



	private void Start () 
	{
		gameController = Camera.main.GetComponent<InGameLevelController>();
		targetPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControllerScript>();

		// The horizontal gap is measured once and then kept as a constant lead over the player.
		playerDistance = Mathf.Abs(transform.position.x - targetPlayer.transform.position.x);
		playerLastPosition = targetPlayer.transform.position;
		lastPositionY = targetPlayer.transform.position.y;

		newPosition = transform.position;
	}

	private void Update () 
	{
		int rand = Random.Range(0 , 5);
		// A new threshold is drawn every frame, so the wait between retargets varies. Because
		// delayTime starts at zero, the first retarget happens once Time.time passes whichever
		// threshold is drawn.
		if(Time.time - delayTime >= randDelayTimes[rand])
		{
			newPosition = transform.position;
			delayTime = Time.time;

			rand = Random.Range(0 , 5);
			newPositionX = randXPos[rand];

			rand = Random.Range(0 , 5);
			newPositionY = randYPos[rand];

			stepX = 0;
			stepY = 0;
		}

		// Example: player at x 10 and y 1, gap 3, offsets 2 and 2.5 give a target of 15 and 8.5.
		stepX = targetPlayer.transform.position.x + playerDistance + newPositionX;
		stepY = targetPlayer.transform.position.y + newPositionY + 5;

		// Each frame covers only a small fraction of the remaining gap, about 0.005 for x at 60
		// fps, which gives the slow drift.
		stepX = Mathf.Lerp(transform.position.x , stepX , Time.deltaTime * 0.3f);
		stepY = Mathf.Lerp(transform.position.y , stepY , Time.deltaTime * 0.2f);

		newPosition.x = stepX;
		newPosition.y = Mathf.Clamp(stepY , 8f , 30f);

		transform.position = newPosition;
	}
}
