using UnityEngine;

public class MMCameraAnimSmb: StateMachineBehaviour {
    public bool IsIdle = false;

    public MMCameraAnimSmb() : base() {
    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }

    /// <summary>
    /// Joins the names of every clip playing on the layer, each followed by a newline; returns an
    /// empty string when the layer has no clips.
    /// </summary>
    string GetAnimClipName(Animator animator, int layerIndex) {
        string names = string.Empty;
        AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(layerIndex);
        foreach (AnimatorClipInfo clip in clips) {
            names += (clip.clip.name + "\n");
        }

        return names;
    }

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }
}
