/*
 * Destroys the Animator's whole GameObject as soon as the state holding this behaviour is entered.
 */
using UnityEngine;

public class SelfDestroy : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.gameObject);
    }
}
