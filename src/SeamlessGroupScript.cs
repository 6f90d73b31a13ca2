/*
 * Chains the loopers found on this object's direct children. Each frame, every looper after the
 * first is placed on x at the previous looper's end scene plus the matching intervalOffset,
 * keeping its own y and z.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeamlessGroupScript : MonoBehaviour
{

    List<SeamlessLooperScript> seamLessScripts;
    public List<float> intervalOffset;

    // Use this for initialization
    void Start()
    {
        seamLessScripts = new List<SeamlessLooperScript>();

        for (int index = 0; index < transform.childCount; index++)
        {
            Transform ParentTrans = transform.GetChild(index);
            SeamlessLooperScript looperScript = ParentTrans.GetComponent<SeamlessLooperScript>();

            seamLessScripts.Add(looperScript);
        }

    }

    // Update is called once per frame
    void Update()
    {
        for (int index = 0; index < seamLessScripts.Count - 1; index++)
        {
            Vector3 setPos = seamLessScripts[index].getEndScene().position;
            Vector3 objPos = seamLessScripts[index + 1].transform.position;

            // intervalOffset needs an entry for each gap, so at least the child count minus one;
            // for example, an end scene at x 100 with offset 5 puts the next looper at 105.
            seamLessScripts[index + 1].transform.position = new Vector3(setPos.x + intervalOffset[index], objPos.y, objPos.z);
        }

    }

}
