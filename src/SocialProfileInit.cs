using UnityEngine;

/// <summary>
/// Start is empty, so attaching this component adds no behaviour.
/// </summary>
public class SocialProfileInit : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	}
}
