/*
 * Animation package holding named roster clips for characters, the camera and the ring ropes, plus
 * a string-to-clip dictionary that starts empty. No code here fills the dictionary, and Awake is
 * empty.
 */
using UnityEngine;
using MisaFen;
using System.Collections.Generic;

public class RosterAnimationPackage : AnimationPackage
{
	[Header("Styled_Roster")]
	public AnimationClip 
	M_Roster_Empty_Idle, 
	Intro_Gen_01_P1, 
	Recruit_Wrestler_Gen_01, 
	Fuse_01, 
	Enhance_01, 
	Evolve_01, 
	Intro_Tag_Dummy01_A, 
	Intro_Tag_Dummy01_B, 
	Intro_Tag_Dummy02_A, 
	Intro_Tag_Dummy02_B,
	Face_Idle,
	Enhance_01_Face,
	Fuse_01_Face,
	Evolve_01_Face

	;
	
	[Header("Styled_Roster_Cam")]
	public AnimationClip 
	Roster_Gen_Idle,
	Intro_Gen_01_P1_Cam, 
	Intro_Tag_01_Cam,
	Intro_Gen_01_P2_Cam, 
	Intro_Tag_02_Cam,
	Recruit_Cam_Gen_01
	;

	[Header("Styled_Roster_Rope")]
	public AnimationClip 
	Ring_Intro_Idle, 
	Ring_Intro
	;
	
	public Dictionary<string, AnimationClip> RosterDict = new Dictionary<string, AnimationClip>();

	public void Awake()
	{
	}
}
