using UnityEngine;

public class ScaleAnimSmb: StateMachineBehaviour {
    public bool UseXMLData = true;
    public bool ResetScaleAfterState = true;

	Vector3 OriginalModelScale = new Vector3(1f, 1f, 1f); 

    public bool RestrictToFrontEnd = true;

    public ScaleAnimSmb() : base() {

    }

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Captured before the front-end check, so exit restores this scale even when entry changed
        // nothing.
        OriginalModelScale = animator.gameObject.transform.localScale;

        bool isFrontEnd = MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.GetCurrentScene() == MisaFen.SceneFlowManager.Scene.FrontEnd;

        if (RestrictToFrontEnd && !isFrontEnd) {
            return;
        }

        if(UseXMLData) {
            // The animator float "Wrestler_Scale" is applied uniformly; 1.2 gives (1.2, 1.2, 1.2).
            var scale = animator.GetFloat("Wrestler_Scale");
            animator.gameObject.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Restores the scale captured on entry, whether or not UseXMLData was set.
        if(ResetScaleAfterState) {
            animator.gameObject.transform.localScale = OriginalModelScale;
        }
    }
}
