using UnityEngine;

//For the tutorial infrastructure.  Determines where the tutorial manager is in its lifecycle.
//I didn't want to create a TutorialPhase parameter in Prerequisite unless we need it, hence the enum
public enum TutorialPhase {
    /// <summary>
    /// Values rise in the order listed, from None 0 to Done 6, so numeric comparisons follow the
    /// stages.
    /// </summary>
    None,       //no prerequisites.  init to active right away (could be done later, if wanted)
    Awake,      //for things with prerequesites, this is where it starts
    StartWait,  //waits for Prerequisites to be met
    StartDelay, //wait after prerequisites are met, if needed
    PreActive,  //things that come to life before the tutorial screen opens up.  Like disabling current screen's button
    Active,     //tutorial screen is open and waiting for user to press button, etc
    Done        //tutorial chunk is finished.  Next chunk gets pushed to the top of the stack or checked at start delay
}
