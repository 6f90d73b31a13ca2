/*
 * When an object tagged Player enters this trigger, it passes this zone's height limits to the
 * CameraScript on the main camera.
 */
using UnityEngine;

public class CameraClampScript : MonoBehaviour
{
	public float heightClampMin = -3;
	public float heightClampMax = 50;

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player")
		{
			CameraScript cam = Camera.main.GetComponent<CameraScript>();
			cam.setHeightClamp(heightClampMin, heightClampMax);
		}
	}
}
