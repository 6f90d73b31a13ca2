/*
 * When the player or an object named GooseCollider enters the trigger, hides every fromScenes
 * object and then shows every toScenes one, so an object in both lists ends up shown.
 */
using UnityEngine;

public class SceneWorldSwitcher : MonoBehaviour
{

    public GameObject[] fromScenes;
    public GameObject[] toScenes;

    public SceneWorldSwitcher()
    {

    }

    public void SwitchScene()
    {
        foreach (GameObject obj in fromScenes)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in toScenes)
        {
            obj.SetActive(true);
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider")
        {
            SwitchScene();
        }
    }
}
