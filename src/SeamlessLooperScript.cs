/*
 * Builds a seemingly endless row from this object's children: a start scene, up to three middle
 * scenes spaced one interval apart, and an end scene after them. Start clones scenes as needed,
 * hands the middle scenes to a LevelSceneManager on this object when one is present, and hooks a
 * SeamlessTrigger2Script onto each middle scene's trigger child. Each time the player passes a
 * trigger, changeScene moves the middle scene just behind the passed one to the front and puts the
 * end scene after it, until the loop limit runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeamlessLooperScript : BaseControllerScript {

    public Transform loopTrigger;
    public int loopLimit = 0;
    public bool stopLoop = false;

    Transform startScene;
    List<Transform> middleScene;
    Transform endScene;
    Transform lastMidScene;

    public float distanceIntervalOffset = 0;

    float middleIntervalFromStart;
    float endIntervalFromMiddle;

    SeamlessTrigger2Script loopTriggerScript;
    LevelSceneManager sceneManager;

    int triggerCount;
    int changeCount;
    bool isEndOffsetAdded;

    // Use this for initialization
    void Start () {

        // The trigger template's collider and renderer are removed; InitSceneTriggers finds the
        // triggers by this object's name.
        Destroy(loopTrigger.GetComponent<BoxCollider>());
        Destroy(loopTrigger.GetComponent<MeshRenderer>());

        sceneManager = GetComponent<LevelSceneManager>();

        middleScene = new List<Transform>();
        if(transform.childCount >= 3)
        {
            startScene = transform.GetChild(0).transform;
            middleScene.Add (transform.GetChild(1).transform);
            endScene = transform.GetChild(2).transform;

            middleIntervalFromStart = middleScene[0].position.x - startScene.position.x;
            endIntervalFromMiddle = endScene.position.x - middleScene[0].position.x;
        }

        else if (transform.childCount == 2)
        {
            startScene = transform.GetChild(0).transform;
            middleScene.Add(transform.GetChild(1).transform);

            // With two children and looping on, the end scene is a clone of the middle one; with
            // no looping, the middle scene doubles as the end.
            if (loopLimit > 0)
            {
                endScene = Instantiate(middleScene[0]);
                endScene.parent = transform;

                middleIntervalFromStart = middleScene[0].position.x - startScene.position.x;
                endIntervalFromMiddle = middleIntervalFromStart;

            }
            else
            {
                endScene = middleScene[0];
            }
        }
        else 
        {
            // With one child, middleIntervalFromStart stays 0, so clones are spaced by
            // distanceIntervalOffset alone, and with no looping the middle list stays empty. The
            // object needs at least one child.
            DebugHelpers.Log("Using single scene");

            startScene = transform.GetChild(0).transform;
            
            if (loopLimit > 0)
            {
                middleScene.Add(Instantiate(startScene));
                middleScene[0].parent = transform;

                endScene = Instantiate(startScene);
                endScene.parent = transform;
            }
            else
            {
                endScene = startScene;
            }
        }
        


        if (loopLimit > 0)
        {

            Vector3 middlePos = middleScene[0].transform.position;
            Quaternion rot = middleScene[0].transform.rotation;

            int loopCount = loopLimit;
            // At most two clones are made, so the middle list holds three scenes whenever
            // loopLimit is 2 or more.
            if(loopLimit > 2)
            {
                loopCount = 2;
            }

            for (int index = 1; index <= loopCount; index++)
            {
                // Example: with the middle scene at x 20, interval 20 and offset 0, the clones go
                // to 40 and 60 and the end scene to 80.
                middleScene.Add(Instantiate(middleScene[0].transform, new Vector3(middlePos.x + ((middleIntervalFromStart + distanceIntervalOffset) * index), middlePos.y, middlePos.z), rot) as Transform);
     
     
                middleScene[index].parent = this.transform;

                middleScene[index].localScale = GetWorldScale(middleScene[index]);
                lastMidScene = middleScene[index];
                
            }

            endScene.position = new Vector3(lastMidScene.position.x + middleIntervalFromStart + distanceIntervalOffset, lastMidScene.position.y, lastMidScene.position.z);
        }

        if(sceneManager != null)
        {
            sceneManager.SetSceneParents(middleScene);
        }

        InitSceneTriggers();
        
	}

    public void OnLoopTriggered(Transform trigger)
    {
        changeScene(trigger.parent.gameObject, trigger.gameObject);
    }

    public Transform[] getLoadedScenes()
    {
        return middleScene.ToArray();
    }
    
    void InitSceneTriggers()
    {
        for (int index = 0; index < middleScene.Count; index++)
        {
            // Find checks the scene's direct children for the template's name; a scene without
            // such a child never triggers a change.
            Transform triggerChild = middleScene[index].Find(loopTrigger.name);
            if(triggerChild)
            {
               SeamlessTrigger2Script trigger2Script = triggerChild.gameObject.AddComponent<SeamlessTrigger2Script>();
               trigger2Script.OnLoopTriggered += OnLoopTriggered;
            }
        }
    }

    int GetInstanceIndex(Transform refObject)
    {
        // Stays 0 when no middle scene matches, so an unknown scene is handled as the first one.
        int result = 0;

        for(int index = 0; index < middleScene.Count; index++)
        {
            if(middleScene[index].gameObject.GetInstanceID() == refObject.gameObject.GetInstanceID())
            {
                result = index;
                break;
            }
        }
        
        return result;
    }

    public bool changeScene(GameObject refScene, GameObject refTrigger) 
    {
        // Looping needs a loopLimit of at least 4. middleScene[2] below exists only if loopLimit
        // was at least 2 when Start ran.
        if (loopLimit <= 3)
        {
            return false;
        }

        triggerCount += 1;

        // Allows loopLimit − 3 changes in all. With a limit of 5, changes happen at changeCount 0
        // and 1 and stop at 2, since 2 + 3 >= 5.
        if (changeCount + 3 >= loopLimit)
        {
            return false;
        }

        if(stopLoop)
        {
            return false;
        }

        int index = GetInstanceIndex(refScene.transform);

        DebugHelpers.Log("Scene index: " + index);

        bool isChanged = false;

        Vector3 midPos = lastMidScene.localPosition;

        // Example with interval 20: m0 at 20, m1 at 40, m2 at 60, and m2 last. Passing m0 hides
        // the start scene, passing m1 moves m0 to 80, passing m2 moves m1 to 100, and passing m0
        // again moves m2 to 120.
        if(index == 0)
        {
            if (middleScene[2].gameObject.GetInstanceID() != lastMidScene.gameObject.GetInstanceID())
            {
                middleScene[2].localPosition = new Vector3(midPos.x + middleIntervalFromStart + distanceIntervalOffset, midPos.y, midPos.z);
                lastMidScene = middleScene[2];

                isChanged = true;
            }
            else
            {
                startScene.gameObject.SetActive(false);
            }
        }
        else if (index == 1)
        {
            middleScene[0].localPosition = new Vector3(midPos.x + middleIntervalFromStart + distanceIntervalOffset, midPos.y, midPos.z);
            lastMidScene = middleScene[0];

            isChanged = true;
        }
        else if (index == 2)
        {
            middleScene[1].localPosition = new Vector3(midPos.x + middleIntervalFromStart + distanceIntervalOffset, midPos.y, midPos.z);
            lastMidScene = middleScene[1];

            isChanged = true;
        }

        if(isChanged)
        {
            if (sceneManager != null)
            {
                sceneManager.SetLastScene(lastMidScene);
            }

            changeCount += 1;
        }

        // Both branches place the end scene the same way, and the end scene moves even on calls
        // that changed nothing.
        if (!isEndOffsetAdded)
        {
            // Each change puts the end one full interval past the last middle scene.
            endScene.localPosition = new Vector3(lastMidScene.localPosition.x + middleIntervalFromStart + distanceIntervalOffset, lastMidScene.localPosition.y, lastMidScene.localPosition.z);

            isEndOffsetAdded = true;
        }
        else
        {
            endScene.localPosition = new Vector3(lastMidScene.localPosition.x + middleIntervalFromStart + distanceIntervalOffset, lastMidScene.localPosition.y, lastMidScene.localPosition.z);
        }

        return isChanged;
    }

    public Transform getEndScene()
    {
        return endScene;
    }

    /// <summary>
    /// Multiplies local scales component-wise up to the root, ignoring rotation. For example, (1,
    /// 1, 1) under a (2, 2, 2) parent under a (0.5, 1, 1) root gives (1, 2, 2).
    /// </summary>
    Vector3 GetWorldScale(Transform target)
    {
        Vector3 localScale = target.localScale;
        Transform parent = target.parent;

        while(parent != null)
        {
            localScale = Vector3.Scale(localScale, parent.localScale);
            parent = parent.parent;
        }

        return localScale;

    }

    public void SetLoopLimit(int limit)
    {
        // Resetting changeCount gives the new limit its full number of changes. No scenes are
        // cloned here, because cloning happens only in Start.
        changeCount = 0;
        loopLimit = limit;
    }

}
