/*
 * Eases this object's height toward the Kabug target's y plus heightOffset while the target is
 * nearer than distanceTrigger, a per-frame Lerp scaled by speedToTarget.
 */
using UnityEngine;

public class KabugPathScript : MonoBehaviour {

    public KabugScript kabug = null;


    // Distance trigger
    public float distanceTrigger = 20f;

    public float speedToTarget = 1f;

    public float heightOffset = 1f;

    void Update ( ) {
        if (kabug.getTargetDistance () < distanceTrigger ) {
            Vector3 pos = transform.position;
            float kTargetY = kabug.getTargetPosition ().y + heightOffset;
            pos.y = Mathf.Lerp (pos.y, kTargetY, Time.deltaTime * speedToTarget);
            transform.position = pos;
        }
    }
}
