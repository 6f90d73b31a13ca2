/*
 * Raises OnLoopTriggered with its own transform once each time the player's x moves past this
 * object's x, checking every physics step.
 */
using UnityEngine;

public class SeamlessTrigger2Script : MonoBehaviour
{
    public delegate void OnLoopEvent(Transform trigger);
    public event OnLoopEvent OnLoopTriggered;
    

    Transform targetPlayer;
    
    bool isTriggered;
    bool isOk2Trigger;

    // Use this for initialization
    void Start()
    {
        targetPlayer = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void FixedUpdate()
    {

        isOk2Trigger = targetPlayer.position.x > transform.position.x;
        
        if(isOk2Trigger && !isTriggered)
        {
            isTriggered = true;
            // With no subscribers the event is null.
            if (OnLoopTriggered != null)
            {
                OnLoopTriggered(this.gameObject.transform);
            }

        }
        
        // The player being at or behind the object's x re-arms it for the next pass.
        if(!isOk2Trigger)
        {
            isTriggered = false;
        }
        
    }

}
