/*
 * Shows a set of eagle objects beside the player once the player rises to a trigger height, and
 * hides them when the eagle's spline path ends. Update and the spline-end handler share the active
 * flag, so a player still at or above the trigger starts a new pass on the next frame.
 */
using UnityEngine;

public class AgilaController : MonoBehaviour
{
    public SplineWalker eaglePath;
    public Transform eagleTrigger;

    public GameObject[] eagleComponents;

    private bool isEagleActive;
    private int restartCount;

    private PlayerControllerScript targetPlayer;

	private void Start()
	{
        targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript>();
        eaglePath.OnSplineEnd += OnSplineEnd;
	}

	private void Update ()
    {
        try
        {
            if (!isEagleActive)
            {
                if (targetPlayer.transform.position.y >= eagleTrigger.position.y)
                {
                    // The first pass uses the spline as it is; each later pass calls Restart
                    // first.
                    if(restartCount > 0)
                    {
                        eaglePath.Restart();
                    }

                    ToggleEagleComponents(true);
                    targetPlayer.PlayHalkSoundFx ();

                    restartCount++;
                }
            }
        }
        catch(System.NullReferenceException)
        {
        }
	}

    public void OnSplineEnd()
    {        
        DebugHelpers.Log ("Spline End");
        ToggleEagleComponents (false);
    }
        
    public void ToggleEagleComponents(bool activate)
    {
        isEagleActive = activate;
        Vector3 playerPos = targetPlayer.transform.position;

        foreach (GameObject _eagleComponent in eagleComponents)
        {
            // Each object is put 20 units to the player's right in x, whether it is being shown or
            // hidden.
            _eagleComponent.transform.position = new Vector3(playerPos.x + 20, playerPos.y, playerPos.z);
            _eagleComponent.SetActive(activate);
        }        
    }
}
