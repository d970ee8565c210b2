/*
 * Animation package holding two strike sets for each of four types. Each set pairs clips A and B
 * with a camera clip, and Awake does nothing.
 */
using UnityEngine;
using MisaFen;
using System;

public class StrikeAnimationPackage : AnimationPackage
{
	[Header("Styled_Roster")]
	public StrikeSet Strike_T01_01; 
	public StrikeSet Strike_T01_02;
	
	public StrikeSet Strike_T02_01;
	public StrikeSet Strike_T02_02;

	public StrikeSet Strike_T03_01;
	public StrikeSet Strike_T03_02;

	public StrikeSet Strike_T04_01;
	public StrikeSet Strike_T04_02;

	public void Awake()
	{
	}

	[Serializable]
	public class StrikeSet
	{
		public AnimationClip A, B, Cam;
	}
}
