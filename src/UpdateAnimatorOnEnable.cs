/*
 * On enable, runs a zero-delta Animator update and a SkeletonAnimator update on this object when
 * each is present, so the pose matches the current state right away.
 */
using UnityEngine;
using Spine.Unity;

public class UpdateAnimatorOnEnable : MonoBehaviour
{
	void OnEnable()
	{
		Animator animator = GetComponent<Animator>();
		if(animator != null)
        {
            animator.Update(0f);
        }

        SkeletonAnimator skeletonAnimator = GetComponent<SkeletonAnimator>();
        if(skeletonAnimator != null)
        {
            skeletonAnimator.Update();
        }
    }
}
