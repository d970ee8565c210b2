using UnityEngine;
using MisaFen;

/// <summary>
/// The holder of one gacha result tile. Once its poster is sold or recruited it shows the matching
/// overlay, and its poster can no longer be picked.
/// </summary>
public class GachaContainerTileScript : MonoBehaviour
{
	public GameObject SoldOverlay;
	public GameObject RecruitedOverlay;

	bool mIsSold;
	bool mIsRecruited;

	public bool IsSold
	{
		get { return mIsSold; }
		set
		{
			mIsSold = value;
			if (SoldOverlay != null)
			{
				SoldOverlay.SetActive(value);
			}
		}
	}

	public bool IsRecruited
	{
		get { return mIsRecruited; }
		set
		{
			mIsRecruited = value;
			if (RecruitedOverlay != null)
			{
				RecruitedOverlay.SetActive(value);
			}
		}
	}
}
