using System;
using UnityEngine;

/// <summary>
/// A tile of the play list (a PVE event, a fight card, the faction war). A tap on it runs the
/// tile's own action, then tells the list through OnClickEvent so that it can focus the tile.
/// </summary>
public class ModeSelectPVETile : MonoBehaviour
{
	public event Action<ModeSelectPVETile> OnClickEvent;

	protected void OnClicked()
	{
		if (OnClickEvent != null)
		{
			OnClickEvent(this);
		}
	}
}
