/*
 * Keeps one entry of levelScenes shown at a time. ActivateScene hides the previously shown scene
 * and shows the requested one, and activateNextScene steps forward, wrapping to 0. The tracked
 * index starts at 0, and a requested index must lie within levelScenes.
 */
using UnityEngine;

public class SceneControllerScript : BaseControllerScript
{
    public GameObject[] levelScenes;
    
    int nextSceneIndex;
    int lastSceneIndex;

    void Awake()
    {

    }

    public int getSceneCount()
    {
        return levelScenes.Length;
    }

    public void ActivateScene(int index)
    {
        if (levelScenes.Length > 0)
        {
            DebugHelpers.Log("Scene Info: " + index + "/" + lastSceneIndex);

            if (lastSceneIndex != index)
            {
                DebugHelpers.Log("Deactivating scene " + lastSceneIndex);
                levelScenes[lastSceneIndex].SetActive(false);
            }
            DebugHelpers.Log("Activating scene " + index);
            levelScenes[index].SetActive(true);

            lastSceneIndex = index;
        }

    }

    public void activateNextScene()
    {
        nextSceneIndex = lastSceneIndex;

        if (levelScenes.Length > 0)
        {
            nextSceneIndex += 1;
            // Example: with 3 scenes and scene 2 shown, the next index is 3, which wraps to 0.
            if (nextSceneIndex >= levelScenes.Length)
            {
                nextSceneIndex = 0;
            }

            ActivateScene(nextSceneIndex);
        }

    }
}
