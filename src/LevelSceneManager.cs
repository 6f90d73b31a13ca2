/*
 * Hands out the children of levelScenes as content pieces. SetSceneParents moves one piece under
 * each given scene, and SetLastScene gives a chosen scene a new piece and returns its old one.
 * Pieces come from the front of the pool and go back to its end, so they rotate in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSceneManager : MonoBehaviour {

    public GameObject levelScenes;

    List<Transform> sceneParents;
    Transform lastScene;

    Transform AssignLevelScene(bool random)
    {
        Transform trans = null;
        int childs = levelScenes.transform.childCount;

        if (childs > 0)
        {
            if(random)
            {
                trans = levelScenes.transform.GetChild(Random.Range(0, childs));
            }
            else
            {
                trans = levelScenes.transform.GetChild(0);
            }
        }
        return trans;
    }
    
    public void SetSceneParents(List<Transform> parents)
    {
        sceneParents = parents;

        for (int index = 0; index < sceneParents.Count; index++ )
        {
            // Reparenting removes the child from the pool, so the next call gets the following
            // one; any parents left over once the pool is empty get nothing.
            Transform child = AssignLevelScene(false);

            if (child != null)
            {
                Vector3 localPos = child.localPosition;
                child.parent = sceneParents[index];

                child.localPosition = new Vector3(0, localPos.y, localPos.z);
            }
        }
    }

    public void SetLastScene(Transform scene)
    {

        if (lastScene != null)
        {
            lastScene.gameObject.SetActive(true);
        }

        lastScene = scene;
        lastScene.gameObject.SetActive(false);

        if (levelScenes.transform.childCount > 0)
        {

            // This is read before the new piece is added, so it is the scene's old piece, and the
            // scene needs a child at index 1. Example: pool [A, B] and scene [T, X] become scene
            // [T, A] and pool [B, X].
            Transform levelSceneChild = lastScene.GetChild(1);

            Transform child = AssignLevelScene(false);
            Vector3 localPos = child.localPosition;
            child.parent = lastScene;

            child.localPosition = new Vector3(0, localPos.y, localPos.z);

            levelSceneChild.parent = levelScenes.transform;

        }
    }
}
