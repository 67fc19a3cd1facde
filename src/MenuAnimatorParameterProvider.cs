/*
 * Drives a menu character's Animator while it runs controllerToProvide, feeding elapsed idle time
 * and a periodically refreshed random value into float parameters.
 */
using UnityEngine;

public class MenuAnimatorParameterProvider : MonoBehaviour
{
    public static MenuAnimatorParameterProvider instance;

    public string idleName = "idle";
    public string randomName = "random";
    public string dealTriggerName = "deal";
    public float randomUpdateEvery = 0.3f;

    public RuntimeAnimatorController controllerToProvide;
    private float idleTime;
    private float toNextRandom;

    private Animator animator;

    public void Awake()
    {
        instance = this;
        animator = GetComponent<Animator>();
    }

    public void Update()
    {
        // Idle time grows even under another controller.
        idleTime += Time.deltaTime;
        if (animator.runtimeAnimatorController != controllerToProvide)
            return;
        animator.SetFloat(idleName, idleTime);
        toNextRandom += Time.deltaTime;
        if (toNextRandom > randomUpdateEvery)
        {
            // Random.value spans 0 to 1, so the parameter ranges 0 to 10; resetting the timer to
            // zero drops any overshoot.
            animator.SetFloat(randomName, Random.value * 10);
            toNextRandom = 0;
        }
    }

    public void Deal()
    {
        animator.SetTrigger(dealTriggerName);
    }

    public void ResetIdleTime()
    {
        idleTime = 0;
    }
}
