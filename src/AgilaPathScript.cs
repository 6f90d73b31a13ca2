/*
 * While the eagle is within distanceTrigger of its target, eases this object's height toward the
 * target's y plus heightOffset. Each frame it covers Time.deltaTime * speedToTarget of the
 * remaining gap, and x and z stay unchanged.
 */
using UnityEngine;

public class AgilaPathScript : MonoBehaviour {
    public AgilaScript agila;
    public float distanceTrigger = 20f;

    public float speedToTarget = 1f;

    public float heightOffset = 1f;

    // Update is called once per frame
    void Update()
    {
        if (agila.getTargetDistance() < distanceTrigger)
        {
            Vector3 curPos = transform.position;
            float yTarget = agila.getTargetPosition().y + heightOffset;

            curPos.y = Mathf.Lerp(curPos.y, yTarget, Time.deltaTime * speedToTarget);

            transform.position = curPos;
        }        
    }
}
