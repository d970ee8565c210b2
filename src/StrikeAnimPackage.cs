/*
 * Animation package holding strike clips for finisher types 1 to 4, as J and K clip sets plus
 * camera clips. Awake counts how many camera variations each type has assigned, and
 * GetComboVariationCount returns those four counts.
 */
using UnityEngine;
using MisaFen;
using System;

public class StrikeAnimPackage : AnimationPackage
{
	[Header("---v2---")]
	
	public StrikeSet Strike_J, Strike_K;
	
	[Serializable]
	public class StrikeSet
	{
		public PairedAnimationSet T01_01, T01_02, T01_03, T01_04;
		public PairedAnimationSet T02_01, T02_02, T02_03, T02_04;
		public PairedAnimationSet T03_01, T03_02, T03_03;
		public PairedAnimationSet T04_01, T04_02, T04_03;
	}
	
	[Serializable]
	public class StrikeCamSet
	{
		public PairedCamAnimationSet T01_01, T01_02, T01_03, T01_04;
		public PairedCamAnimationSet T02_01, T02_02, T02_03, T02_04;
		public PairedCamAnimationSet T03_01, T03_02, T03_03;
		public PairedCamAnimationSet T04_01, T04_02, T04_03;
	}
	
	public StrikeCamSet Strike_Cam;

	// number of possible animation variations for each finisher type
	private int[] Combo_Variation_Count;

	public void Awake()
	{
		// A new array on each Awake; indices 0 to 3 stand for finisher types 1 to 4.
		Combo_Variation_Count = new int[4] { 0, 0, 0, 0 };

		AssignComboVariationCount();
	}

	/// <summary>
	/// Only the P1 camera clips are checked, and the count is the highest filled slot, not the
	/// number of filled slots. T01_04.P1 alone gives 4, and a type with nothing assigned still gets
	/// 1.
	/// </summary>
	public void AssignComboVariationCount()
	{
		// Finisher Type 1 (4 animations)
		if (Strike_Cam.T01_04.P1 != null)
			Combo_Variation_Count[0] = 4;
		else if (Strike_Cam.T01_03.P1 != null)
			Combo_Variation_Count[0] = 3;
		else if (Strike_Cam.T01_02.P1 != null)
			Combo_Variation_Count[0] = 2;
		else
			Combo_Variation_Count[0] = 1;

		// Finisher Type 2 (4 animations)
		if (Strike_Cam.T02_04.P1 != null)
			Combo_Variation_Count[1] = 4;
		else if (Strike_Cam.T02_03.P1 != null)
			Combo_Variation_Count[1] = 3;
		else if (Strike_Cam.T02_02.P1 != null)
			Combo_Variation_Count[1] = 2;
		else 
			Combo_Variation_Count[1] = 1;

		// Finisher Type 3 (3 animations)
		if (Strike_Cam.T03_03.P1 != null)
			Combo_Variation_Count[2] = 3;
		else if (Strike_Cam.T03_02.P1 != null)
			Combo_Variation_Count[2] = 2;
		else
			Combo_Variation_Count[2] = 1;

		// Finisher Type 4 (3 animations)
		if (Strike_Cam.T04_03.P1 != null)
			Combo_Variation_Count[3] = 3;
		else if (Strike_Cam.T04_02.P1 != null)
			Combo_Variation_Count[3] = 2;
		else
			Combo_Variation_Count[3] = 1;
	}

	/// <summary>
	/// Returns the stored array itself, so a caller that changes its entries changes the counts
	/// held here.
	/// </summary>
	public int[] GetComboVariationCount()
	{
		return Combo_Variation_Count;
	}
}
