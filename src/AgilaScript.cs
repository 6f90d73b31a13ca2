/*
 * Steps an eagle's Animator through fly, glide, grab and carry from the target's distance and
 * side, and parents the target to the eagle when caught. Each frame the distance is measured from
 * the eagle's position raised by positionOffset.y and stored for AgilaPathScript, which reads it
 * through getTargetDistance.
 */
using UnityEngine;

public class AgilaScript : MonoBehaviour
{
    private Animator animator;
    private Animation animation;

    public bool childActor;

    public Transform feet;
    public Transform target;
    private bool targetCaptured;

    public Vector3 positionOffset =  Vector3.zero;

    private float targetDistance = 1000f;

	private void Start ()
	{
        if (!childActor) {
            animator = GetComponent<Animator>();
        }
        else {
            animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
        }
	}  

    private void Update()
    {
        Vector3 curPos = transform.position;
        // Only the y part of the offset is applied to the point measured from.
        curPos.y += positionOffset.y;

        targetDistance = Vector3.Distance(curPos, target.position);        
        DebugHelpers.Log("Target Distance: " + targetDistance);

        // The distance keeps updating after capture, since AgilaPathScript still reads it.
        if (targetCaptured) {
            return;
        }

        // Left side means the target's x is less than the eagle's; every step toward a grab needs
        // the target both left of and below that point.
        bool isTargetLeftSide = curPos.x > target.position.x;
        bool isTargetBelow = curPos.y > target.position.y;
       
        // Fly glides within 10 units. Glide grabs within 8, or returns to fly once the target is
        // not left and below. Grab captures within 1.6, or returns to fly beyond 1 unit once the
        // target is not left and below.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("Agila.Fly"))
        {
            if(isTargetLeftSide && isTargetBelow)
            {   
                if(targetDistance < 10)
                {
                    animator.SetTrigger("glide");
                }
            }            
        }
        else if(animator.GetCurrentAnimatorStateInfo(0).IsName("Agila.Glide"))
        {
            if (isTargetLeftSide && isTargetBelow)
            {
                if (targetDistance < 8)
                {
                    animator.SetTrigger("grab");
                }
            }
            else
            {
                animator.SetTrigger("fly");
            }
        }
        else if(animator.GetCurrentAnimatorStateInfo(0).IsName("Agila.Grab"))
        {
            if (isTargetLeftSide && isTargetBelow)
            {
                if(targetDistance < 1.6f)
                {
                    animator.SetTrigger("grabfly");

                    // The target is snapped one unit left of and just above the measured point,
                    // then parented so it moves with the eagle; targetCaptured stops all later
                    // transitions.
                    target.position = new Vector3(curPos.x - 1, curPos.y + 0.005f, target.position.z);
                    
                    if(feet) { target.parent = feet; }
                    else { target.parent = transform; }

                    targetCaptured = true;
                    target.gameObject.GetComponent<PlayerControllerScript>().StateAsCaptured();
                }
            }
            else
            {
                if(targetDistance > 1f)
                {
                    animator.SetTrigger("fly");
                }
            }            
        }
    }

    public float getTargetDistance() {
        return targetDistance;
    }

    public Vector3 getTargetPosition()
    {
        return target.position;
    }
}
