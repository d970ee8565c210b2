/*
 * Fills up to three consumable tiles from the player's saved selection and runs show and hide
 * tweens for a flyout that destroys itself once hidden. Populate turns each tile parent on or off
 * and creates a tile only the first time a slot needs one, caching it in mConsumableTiles for
 * later calls. Show and Hide are guarded by isShown, so repeated calls do nothing. isBusy is set
 * while a tween is in flight, and OnClickClose ignores clicks until it is cleared.
 */
using MisaFen;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDConsumableFlyoutScript : MonoBehaviour
{
	public UnityEngine.GameObject consumableTilePrefab;

	public UnityEngine.Transform[] tileParents;

	public UITweenController showTween;

	public UITweenController hideTween;

	private bool isShown;

	private bool isBusy;

	[NonSerialized]
	public HUDConsumableFlyoutTileScript[] mConsumableTiles = new HUDConsumableFlyoutTileScript[3];

	public HUDConsumableFlyoutScript()
	{
	}

	public void Populate()
	{
		List<string> selectedConsumableIDs = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SelectedConsumableIDs;
		for (int i = 0; i < 3; i++)
		{
			// A slot is active only when the selection list reaches index i and holds a non-empty
			// ID; with two saved IDs, the third parent is hidden.
			bool flag = (i >= selectedConsumableIDs.Count || 
				string.IsNullOrEmpty(selectedConsumableIDs[i]) ? false : true);
			this.tileParents[i].gameObject.SetActive(flag);
			if (flag)
			{
				HUDConsumableFlyoutTileScript hUDConsumableFlyoutTileScript = this.mConsumableTiles[i];
				if (hUDConsumableFlyoutTileScript == null)
				{
					GameObject gameObject = this.tileParents[i].InstantiateAsChild(this.consumableTilePrefab);
					gameObject.SetActive(true);
					gameObject.transform.localPosition = UnityEngine.Vector3.zero;
					hUDConsumableFlyoutTileScript = gameObject.GetComponent<HUDConsumableFlyoutTileScript>();
					this.mConsumableTiles[i] = hUDConsumableFlyoutTileScript;
				}
				ConsumableData data = (i >= selectedConsumableIDs.Count ? null :
					ConsumableDataManager.Instance.GetData(selectedConsumableIDs[i], true));
				hUDConsumableFlyoutTileScript.Populate(data);
			}
		}
	}

	public void OnClickClose()
	{
		if (this.isBusy)
		{
			return;
		}
		this.Hide();
	}

	public void Show()
	{
		if (this.isShown)
		{
			return;
		}
		this.isShown = true;
		if (this.showTween != null)
		{
			this.isBusy = true;
			// ShowDone clears isBusy when the tween finishes; with no showTween, isBusy is never
			// set.
			this.showTween.PlayWithCallback(new EventDelegate.Callback(this.ShowDone), true);
		}
	}

	private void ShowDone()
	{
		this.isBusy = false;
	}

	public void Hide()
	{
		if (!this.isShown)
		{
			return;
		}
		this.isShown = false;
		// isBusy is never cleared here, because HideDone destroys the whole flyout instead.
		this.isBusy = true;
		if (this.hideTween != null)
		{
			this.hideTween.PlayWithCallback(new EventDelegate.Callback(this.HideDone), true);
		}
	}

	private void HideDone()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
