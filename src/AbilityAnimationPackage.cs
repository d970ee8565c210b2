/*
 * Serializable clip pairs, and an animation package that holds ability and submission clips with
 * their camera clips. Each move has J and K variants. PairedAnimationSet holds clips A and B, and
 * PairedCamAnimationSet holds P1 and P2 camera clips.
 */
using UnityEngine;
using MisaFen;
using System;

[Serializable]
public class PairedAnimationSet 
{
	public AnimationClip A;
	public AnimationClip B;
}

[Serializable]
public class PairedCamAnimationSet 
{
	public AnimationClip P1, P2;
}


public class AbilityAnimationPackage : AnimationPackage
{
	[Header("---v2---")]

	public AbilityAnimTriggerType TriggerType;
	
	public PairedAnimationSet Ability_J, Ability_K;
	public PairedCamAnimationSet Ability_Cam;
	
	/// <summary>
	/// Stages of a submission, In, Loop, Tap, Break and Reset, each a pair of clips.
	/// </summary>
	[Serializable]
	public class SubmissionSet
	{
		public PairedAnimationSet 
        In, Loop, Tap, Break, Reset;
	}

	[Serializable]
	public class SubmissionCamSet
	{
		public PairedCamAnimationSet In, Loop, Tap, Break, Reset;
	}
	
	public SubmissionSet Submission_J, Submission_K;
	public SubmissionCamSet Submission_Cam;
	
	public AudioClip[] AbilityClips;
	
	public void Awake()
	{
	}
}
