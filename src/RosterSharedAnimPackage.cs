/*
 * Component holding lists of menu idle, menu intro and tag intro clips, plus a string-to-clip
 * dictionary. All of them start empty, and Start does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using MisaFen;

public class RosterSharedAnimPackage : MonoBehaviour
{
	//! Menu_Idle
	[Header("Menu_Idle")]
	public List<AnimationClip> MenuIdles = new List<AnimationClip>();
	
	//! Menu_Intro
	[Header("Menu_Intro")]
	public List<AnimationClip> MenuIntros = new List<AnimationClip>();

	//! Intro_Tag
	[Header("Intro_Tag")]
	public List<AnimationClip> IntroTag = new List<AnimationClip>();
	
	public Dictionary<string, AnimationClip> RosterDict = new Dictionary<string, AnimationClip>();

	
	void Start()
	{
	}
}
