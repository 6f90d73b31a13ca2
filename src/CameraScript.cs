/*
 * Keeps the camera at a fixed x offset from the player. Height follows only while the player is
 * near the top or bottom of the view; otherwise the camera is eased back inside the height limits.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
	private Transform player;

	public float heightClampMin = 3.9f;
	public float heightClampMax = 50;
	public float playerDistance = 8.2f;

	public float playerDistanceOffset = 0;
	private float distanceRefHolder = 0;

	public float smooth = .2f;

	private Vector3 relCameraPos;
	private Vector3 newPos;
	private bool followCamera;

	// Use this for initialization
	void Awake ()
	{
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		relCameraPos = transform.position - player.position;
		// The starting x offset replaces the inspector value of playerDistance.
		playerDistance = transform.position.x - player.position.x;
	}

	void FixedUpdate()
	{
		if (followCamera) {
		}
	}

	void Update ()
	{
		Vector2 _screenPos = Camera.main.WorldToViewportPoint (player.position);

		// Follow mode starts when the player is at or above 85 percent or below 20 percent of the
		// viewport height. The offset is captured on entry, so the camera keeps the height gap it
		// had at that moment.
		if(_screenPos.y >= .85f || _screenPos.y < .2f) {
			if (!followCamera) {
				relCameraPos = transform.position - player.position;
			}
			followCamera = true;
		}
		else {			
			followCamera =  false;
		}

		Vector3 newPosition = player.position + relCameraPos;

		float newHeight = transform.position.y;		

		if(followCamera) {
			newHeight = Mathf.Lerp (transform.position.y, newPosition.y, Time.deltaTime * 5f);
		}
		
		float newDistance = player.position.x + playerDistance;

		// The offset eases in only while positive; once it is 0, the eased amount is no longer
		// subtracted.
		if(playerDistanceOffset > 0) {
			distanceRefHolder = Mathf.Lerp (distanceRefHolder, playerDistanceOffset, Time.deltaTime);

			newDistance -= distanceRefHolder;
		}

		if(!followCamera){
			float newHeightC_min = heightClampMin;
			float newHeightC_max = heightClampMax;

			// Out-of-range heights ease back instead of snapping: at height 2 with a minimum of
			// 3.9 and a deltaTime of 0.02, the lower bound becomes 2.038 and the camera rises to
			// it.
			if (newHeight < heightClampMin) {
				newHeightC_min = Mathf.Lerp (newHeight, heightClampMin, Time.deltaTime);
			}
			else if (newHeight > heightClampMax) {
				newHeightC_max = Mathf.Lerp (newHeight, heightClampMax, Time.deltaTime);
			}

			newHeight = Mathf.Clamp (newHeight, newHeightC_min, newHeightC_max);
		}

		// A hard floor while following; when not following, the eased limits above apply.
		if (followCamera && newHeight < heightClampMin) {			
			newHeight = heightClampMin;
		}
		if (followCamera && newHeight < heightClampMin) {
			newHeight = heightClampMin;
		}

		transform.position = new Vector3(newDistance, newHeight, transform.position.z);
	}


	/// <summary>
	/// New limits apply on the next Update and are eased in while not following.
	/// </summary>
	public void setHeightClamp(float min, float max) {
		heightClampMin = min;
		heightClampMax = max;
	}
}
