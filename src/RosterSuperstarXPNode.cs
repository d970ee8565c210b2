using UnityEngine;
using MisaFen;

/// <summary>
/// A place for one XP spinner of the superstar level-up; it is lit while its spinner's currency
/// is in use.
/// </summary>
public class RosterSuperstarXPNode : MonoBehaviour
{
	public Transform spinnerAttachNode;
	public GameObject inUseHighlight;

	bool mIsInUse;

	public bool isInUse
	{
		get { return mIsInUse; }
		set
		{
			mIsInUse = value;
			if (inUseHighlight != null)
			{
				inUseHighlight.SetActive(value);
			}
		}
	}
}
