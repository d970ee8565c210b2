/*
 * Animation package holding a style override controller and a list of clips, each tied to a clip
 * name to map and a P2 flag.
 */
using UnityEngine;
using MisaFen;
using System;

public class GenericAnimPackage : AnimationPackage
{
	public RuntimeAnimatorController StyleOverrideController;

	[Header("Generic Animations")]
	public GenericAnimSet[] Clips;

	[Serializable]
	public class GenericAnimSet
	{
		public string ClipNameToMap;
		public AnimationClip Clip;
		public bool IsForP2;
	}

	public void Awake()
	{
	}
}
