/*
 * Lays out a start scene, up to three middle scenes one interval apart and an end scene from this
 * object's children. On each pass of the single loopTrigger, it moves the middle scene just behind
 * the passed one to the front of the row, with the end scene after it. The trigger reports itself,
 * and changeScene looks up its parent in the middle list. A LevelSceneManager on the same object,
 * when present, supplies and swaps the content of the middle scenes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeamlessLooperScriptOld : BaseControllerScript {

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

        sceneManager = GetComponent<LevelSceneManager>();

        // The trigger script is added at runtime and subscribed here. Its event passes the
        // trigger's transform, and that transform's parent is taken as the scene.
        loopTrigger.gameObject.AddComponent<SeamlessTrigger2Script>();

        loopTriggerScript = loopTrigger.GetComponent<SeamlessTrigger2Script>();
        loopTriggerScript.OnLoopTriggered += OnLoopTriggered;

        middleScene = new List<Transform>();
        if(transform.childCount >= 3)
        {
            startScene = transform.GetChild(0).transform;
            middleScene.Add (transform.GetChild(1).transform);
            endScene = transform.GetChild(2).transform;

            // With three or more children, children 0, 1 and 2 are the start, middle and end
            // scenes, and the interval is the x gap from start to middle; any further children are
            // left alone.
            middleIntervalFromStart = middleScene[0].position.x - startScene.position.x;
            endIntervalFromMiddle = endScene.position.x - middleScene[0].position.x;
        }

        else if (transform.childCount == 2)
        {
            startScene = transform.GetChild(0).transform;
            middleScene.Add(transform.GetChild(1).transform);

            // When looping, the end scene is a clone of the middle one; otherwise the middle scene
            // itself is the end.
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
            DebugHelpers.Log("Using single scene");

            startScene = transform.GetChild(0).transform;
            
            // A single child is cloned for both the middle and end scenes. The interval stays 0
            // here, so the clones sit apart only by distanceIntervalOffset.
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
            // Caps cloning at two, which gives three middle scenes for any loopLimit of 2 or more
            // and two for a limit of 1.
            if(loopLimit > 2)
            {
                loopCount = 2;
            }

            for (int index = 1; index <= loopCount; index++)
            {
                // Clone i sits i intervals past the first middle scene. For example, with the
                // middle scene at x 10, interval 10 and offset 2, the clones go to 22 and 34 and
                // the end scene to 46.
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

	}

    public void OnLoopTriggered(Transform trigger)
    {
        DebugHelpers.Log("Changed scene triggered with parent: " + trigger.parent.gameObject.name);
        
        bool result = changeScene(trigger.parent.gameObject, trigger.gameObject);
        
        DebugHelpers.Log("Is Scene changed: " + result);
        
    }

    public Transform[] getLoadedScenes()
    {
        return middleScene.ToArray();
    }
    
    public bool changeScene(GameObject refScene, GameObject refTrigger) 
    {
        // A loop limit below 2 leaves fewer than the three middle scenes that looping moves.
        if (middleScene.Count < 3)
        {
            return false;
        }

        triggerCount += 1;
        // IndexOf returns -1 for an unknown scene. No branch matches, so no scene moves.
        int index = middleScene.IndexOf(refScene.transform);

        DebugHelpers.Log("Scene index: " + index);

        bool isChanged = false;

        // Each moved scene goes one interval past the current last middle scene and becomes the
        // new last one.
        Vector3 midPos = lastMidScene.localPosition;

        if(index == 0)
        {
            // Moves keep the cyclic order 0, 1, 2, so when scene 2 is last, scene 0 is the first
            // middle scene and the start scene behind it is hidden instead.
            if (middleScene[2] != lastMidScene)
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

            // changeCount is only counted here; SetLoopLimit resets it, and nothing in this class
            // limits changes by it.
            changeCount += 1;
        }

        // Each change puts the end one full interval past the last middle scene.
        if (!isEndOffsetAdded)
        {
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

    Vector3 GetWorldScale(Transform target)
    {
        // Multiplies local scales component-wise up to the root, ignoring rotation. For example,
        // (2, 1, 1) under a (0.5, 3, 1) parent gives (1, 3, 1).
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
        // Changing the limit after Start clones nothing more, so the middle list keeps the size
        // Start gave it.
        changeCount = 0;
        loopLimit = limit;
    }

}
