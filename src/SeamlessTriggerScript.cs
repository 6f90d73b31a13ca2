/*
 * A trigger volume that asks the SeamlessLooperScript on its grandparent to change scene, passing
 * its parent as the scene. This happens when the player or GooseCollider enters from at or behind
 * its x. isOK2Change allows one change per pass and is re-armed only by leaving forward.
 */
using UnityEngine;

public class SeamlessTriggerScript : BaseControllerScript
{

    SeamlessLooperScript sceneManager;
    bool isOK2Change = true;

    // Use this for initialization
    void Start()
    {
        // Needs a parent and a grandparent. A looper handed in through setSceneManager before
        // Start runs is replaced by this lookup.
        sceneManager = transform.parent.parent.GetComponent<SeamlessLooperScript>();

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider")
        {
            if (other.transform.position.x <= transform.position.x)
            {
                DebugHelpers.Log("Trigger Enter: " + gameObject.name + " in " + transform.parent.gameObject.name);
                DebugHelpers.Log("Ok to Change: " + isOK2Change);

                if (isOK2Change && sceneManager != null)
                {
                    sceneManager.changeScene(transform.parent.gameObject, this.gameObject);
                    isOK2Change = false;
                }
            }

        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider")
        {
            isOK2Change = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider")
        {
            // Leaving backward does not re-arm the gate, so after a retreat the next entry changes
            // nothing.
            if (other.transform.position.x >= transform.position.x)
            {
                DebugHelpers.Log("Trigger Exit: " + gameObject.name + " in " + transform.parent.gameObject.name);
                isOK2Change = true;
            }

        }
    }

    public void setSceneManager(SeamlessLooperScript looper)
    {
        sceneManager = looper;
        debug = sceneManager.debug;
    }
}
