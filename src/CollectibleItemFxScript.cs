/*
 * Each frame, checks how far the effect's animation has played, and once the current loop is 90%
 * done, hides the object and destroys this component.
 */
using UnityEngine;

public class CollectibleItemFxScript : MonoBehaviour
{
    private Animator animator;
    private bool isRemove;
	
	
    // Use this for initialization
	void Start ()
    {
        animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        AnimatorStateInfo animatorInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Modulo keeps only the progress within the current loop. For example, a normalizedTime of
        // 2.95 gives 0.95.
        float currentFrame = animatorInfo.normalizedTime % 1;
        if (currentFrame >= 0.9f && isRemove == false)
        {
            Remove();
        }
	}

    public void Remove()
    {
        isRemove = true;
        this.gameObject.SetActive(false);
        Destroy(this);
    }
}
