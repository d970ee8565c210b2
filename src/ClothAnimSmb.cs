/*
 * On entering its animator state, switches off cloth simulation and freezes the rotation of
 * rigidbodies named with "Joint" across the character. Both are restored once delay seconds have
 * passed, checked in OnStateUpdate. If the animator's ClothSmbFlag is set on entry, the flag is
 * cleared and the suspension is skipped for that entry.
 */
using UnityEngine;

public class ClothAnimSmb : StateMachineBehaviour
{
    GameObject mObj;
    
    float mStartTimer;
    bool mActivate = false;

    Rigidbody mJointObj;

    public float delay = 1.0f;

    public void ActivateClothObject(Transform parent, bool flag)
    {
        Cloth[] cloth = parent.GetComponentsInChildren<Cloth>(true);

        for (int i = 0; i < cloth.Length; i++)
        {
            // Discards pending transform motion so the cloth does not react to movement made while
            // it was toggled.
            cloth[i].ClearTransformMotion();
            cloth[i].enabled = flag;
        }
    }

    public void ActivateJointObject(Transform parent, bool flag)
    {
        Rigidbody[] rigidb = parent.GetComponentsInChildren<Rigidbody>(true);

        for (int i = 0; i < rigidb.Length; i++)
        {
            // Only rigidbodies whose name contains "Joint" are affected; includes inactive
            // children.
            if (rigidb[i].name.Contains("Joint"))
                rigidb[i].freezeRotation = flag;
        }
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        mObj = animator.gameObject;

        if (!animator.GetBool("ClothSmbFlag"))
        {
            ActivateClothObject(mObj.transform, false);
            ActivateJointObject(mObj.transform, true);

            mStartTimer = Time.time;
            mActivate = true;
        }
        else
        {
            animator.SetBool("ClothSmbFlag", false);
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Example: with delay 1.0 and entry at Time.time 10, cloth returns on the first update
        // after 11.0.
        if (mActivate && (Time.time - mStartTimer > delay))
        {
            ActivateClothObject(mObj.transform, true);
            ActivateJointObject(mObj.transform, false);

            mActivate = false;
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
