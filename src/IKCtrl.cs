using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKCtrl : MonoBehaviour
{
    protected Animator animator;

    public bool ikActive = false;
    /// <summary>
    /// Used as both position and rotation weight for the right hand, from 0 for animation only to 1
    /// for the target only.
    /// </summary>
    public float goal = 0f;
    public Transform rightHandObj = null;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    //a callback for calculating IK
    void OnAnimatorIK()
    {
        if (animator)
        {
            //if the IK is active, set the position and rotation directly to the goal.
            if (ikActive)
            {
                print("asd");
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, goal);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, goal);
                // Set the right hand target position and rotation, if one has been assigned
                if (rightHandObj != null)
                {
                    animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandObj.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandObj.rotation);
                }
            }

            //if the IK is not active, set the position and rotation of the hand back to the original position
            else
            {
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
            }
        }
    }
}
