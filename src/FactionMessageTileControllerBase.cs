/*
 * Base for chat message tiles: it stores the tile's data, lets subclasses fill and refresh the
 * view through PopulateImpl and UpdateImpl, and plays a new message's show tween once no visible
 * tile is tweening. At Start it takes the chat scroller from the feud screen if present, else the
 * home screen. Tapping a system message opens a View button near the touch or cursor that opens
 * the sender's profile.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using MisaFen;
using UnityEngine;

public abstract class FactionMessageTileControllerBase : MonoBehaviour
{
	[Header("Faction Message Tile")]
	[SerializeField]
	private UITweenController removeTween;

	[SerializeField]
	private UITweenController showTween;

	private ChatScrollerController chatScrollerController;

	public FactionMessageTileData data
	{
		get;
		private set;
	}

	private void Start()
	{
		FactionFeudController screen = Singleton<UIManager>.Instance.GetScreen<FactionFeudController>();
		if (screen != null)
		{
			chatScrollerController = screen.GetComponentInChildren<ChatScrollerController>();
			return;
		}
		FactionHomeController screen2 = Singleton<UIManager>.Instance.GetScreen<FactionHomeController>();
		if (screen2 != null)
		{
			chatScrollerController = screen2.GetComponentInChildren<ChatScrollerController>();
		}
	}

	public virtual void Populate(FactionMessageTileData data)
	{
		this.data = data;
		PopulateImpl();
		// Old messages jump to their shown end state and refresh at once; new ones snap the remove
		// tween to its end and wait for Update to play the show tween.
		if (!data.isNew)
		{
			if (showTween != null)
			{
				showTween.ForceEnd();
			}
			Update();
		}
		else if (removeTween != null)
		{
			removeTween.ForceEnd();
		}
	}

	private bool AnyMessageTileTweenPlaying()
	{
		if (chatScrollerController == null)
		{
			return false;
		}
		GameObject[] activeCells = chatScrollerController.GetActiveCells();
		foreach (GameObject obj in activeCells)
		{
			if ((obj.GetComponent(typeof(FactionMessageTileControllerBase)) is FactionMessageTileControllerBase factionMessageTileControllerBase && factionMessageTileControllerBase != null && factionMessageTileControllerBase.AnyTweenPlaying()))
			{
				return true;
			}
		}
		return false;
	}

	protected void Update()
	{
		if (data != null)
		{
			UpdateImpl();
			// New tiles animate one at a time: the flag clears and the show tween plays only on a
			// frame when no active cell, this one included, has a tween running.
			if (data.isNew && !AnyMessageTileTweenPlaying())
			{
				data.isNew = false;
				PlayShowTween();
			}
		}
	}

	public void OnClickSystemMessage()
	{
		AllianceUserData allianceUserData = Singleton<AllianceManager>.Instance.GetAllianceUserData(data.UDID);
		// Only senders found in the player's faction data get the popup.
		if (allianceUserData != null)
		{
			List<SimplePopupController.NewButtonContext> list = new List<SimplePopupController.NewButtonContext>();
			list.Add(CreateViewButtonContext());
			Singleton<SimplePopupController>.Instance.ShowNewContext(GetButtonPosition(), list.ToArray());
		}
	}

	protected Vector3 GetButtonPosition()
	{
		Vector3 position = base.gameObject.transform.position;
		// Uses the first touch if any, else the mouse, in world space via the main camera, raised
		// 0.2 with x clamped to [-4, 4]; e.g. x 5.1 becomes 4.
		if (Input.touchCount > 0)
		{
			Vector3 screenPosition = Input.GetTouch(0).position;
			position.x = Camera.main.ScreenToWorldPoint(screenPosition).x;
			position.y = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).y;
		}
		else
		{
			position.x = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			position.y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
		}
		position.y += 0.2f;
		if (position.x < -4f)
		{
			position.x = -4f;
		}
		else if (position.x > 4f)
		{
			position.x = 4f;
		}
		return position;
	}

	protected SimplePopupController.NewButtonContext CreateViewButtonContext()
	{
		return new SimplePopupController.NewButtonContext
		{
			Title = LORNETIALocalization.Get("!!BUTTON_VIEW"),
			OnClickCallback = OnPlayerProfileClicked,
			BtnColor = SimplePopupController.NewButtonContext.ButtonColor.Green
		};
	}

	private void OnPlayerProfileClicked()
	{
		if (Singleton<AllianceManager>.Instance.PlayerAlliance.hasRealAllianceName())
		{
			FactionPlayerProfileController.OpenPlayerProfile(data.UDID, Singleton<AllianceManager>.Instance.PlayerAlliance, data.type == ChatEntryInfo.EType.Request);
		}
	}

	public void PlayShowTween()
	{
		if (showTween != null)
		{
			showTween.Play();
		}
	}

	public void PlayRemoveTween(EventDelegate.Callback onFinished)
	{
		if (removeTween != null)
		{
			// Without a remove tween the callback runs at once, so callers still receive
			// onFinished.
			removeTween.PlayWithCallback(onFinished, true);
		}
		else
		{
			onFinished();
		}
	}

	public bool AnyTweenPlaying()
	{
		return (showTween != null && showTween.AnyTweenPlaying()) || (removeTween != null && removeTween.AnyTweenPlaying());
	}

	protected abstract void PopulateImpl();

	protected abstract void UpdateImpl();
}
