using System;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Where an amount of XP stands on a level table: the level it reaches, the XP in that level and
/// what is left to the next one (Int32.MaxValue at the top level).
/// </summary>
public class XPLevelData
{
	public int mCurrentXP;
	public int mCurrentLevel;
	public int mMaxLevel;
	public bool mIsAtMaxLevel;
	public int mXPToReachCurrentLevel;
	public int mXPToPassCurrentLevel;
	public int mXPToReachMaxLevel;
	public int mRemainingXPToLevelUp;
	public int mTotalXPInCurrentLevel;
	public int mXPEarnedWithinCurrentLevel;
	public float mPercentThroughCurrentLevel;

	/// <summary>
	/// Shows the level ("LV 5" with withLevelPrefix, else "5"), the XP within the level out of the
	/// level's XP ("MAX" at the top), the next level and the bar's fill; a null part is skipped.
	/// </summary>
	public void PopulateUI(bool withLevelPrefix, LORNETIATextMeshProUGUI levelText, LORNETIATextMeshProUGUI xpText, LORNETIATextMeshProUGUI nextLevelText, Image fill)
	{
		if (levelText != null)
		{
			levelText.text = withLevelPrefix ? LORNETIALocalization.Get("!!LV") + " " + mCurrentLevel : mCurrentLevel.ToString();
		}
		if (xpText != null)
		{
			xpText.text = mIsAtMaxLevel ? LORNETIALocalization.Get("!!MAX") : mXPEarnedWithinCurrentLevel + "/" + mTotalXPInCurrentLevel;
		}
		if (nextLevelText != null)
		{
			nextLevelText.text = mIsAtMaxLevel ? string.Empty : (mCurrentLevel + 1).ToString();
		}
		if (fill != null)
		{
			fill.fillAmount = mPercentThroughCurrentLevel;
		}
	}
}
