/*
 * Controls a health-bar notch icon that can be off, shown, or shown as maxed with a label. Init
 * works out one of three states and acts only when that state changes, enabling images and playing
 * the matching tween. A counter of running show tweens backs IsBusy.
 */
using UnityEngine;

using TMPro;
using MisaFen;

public class HealthBarNotchIcon : MonoBehaviour
{
	public UnityEngine.UI.Image iconImage;
	public UnityEngine.UI.Image connectorImage;
	public LORNETIATextMeshProUGUI maxText;

	public UITweenController showTween;
	public UITweenController showMaxedTween;
	
	public PlayerState owner { get; set; }

	int busyCounter = 0;

	bool launchedFX;

	/// <summary>
	/// -1 matches no state, so the first Init call always applies its state.
	/// </summary>
	int shown = -1;

	// Sound
	public AudioClip LootIconSound;

	public void Init(bool iconVisible, bool greyIcon, bool maxVisible, bool launchFX, PlayerState _owner, bool hideConnector = false)
	{
		owner = _owner;

		// Visible plus maxed or grey gives 2; for example, Init(true, true, false, ...) takes the
		// maxed branch even though maxVisible is false.
		int showState = (iconVisible && (maxVisible || greyIcon)) ? 2 : (iconVisible ? 1 : 0);
		if (shown != showState)
		{
			shown = showState;

			switch (shown)
			{
			case 0:		// OFF
				if (iconImage != null)
					iconImage.enabled = false;
				
				if (maxText != null)
					maxText.enabled = false;
				
				if (connectorImage != null)
				{
					connectorImage.gameObject.SetActive(!hideConnector);
				}

				break;
			case 1:		// ICON
				// With launchFX the icon stays disabled here; the launchedFX flag is only set, and
				// only once.
				if (launchFX)
				{
					if (launchedFX == false)
					{
						launchedFX = true;
					}
				}
				else
				{
					if (iconImage != null)
						iconImage.enabled = true;
					if (maxText != null)
						maxText.enabled = false;
					
					if (showTween != null)
					{
						// Raised before the tween starts and lowered in TweenDoneCallback, so
						// IsBusy stays true until every started tween finishes.
						busyCounter++;
						showTween.PlayWithCallback(TweenDoneCallback, true);
						Singleton<MisaFen.LORNETIASoundPlayer>.Instance.PlayOneShot(LootIconSound, false);
					}
				}
				break;
			case 2:		// MAXED
				if (launchFX)
				{
					break;
				}
				if (iconImage != null)
					iconImage.enabled = true;
				if (maxText != null)
					maxText.enabled = true;
				
				if (showMaxedTween != null)
				{
					busyCounter++;
					showMaxedTween.PlayWithCallback(TweenDoneCallback, true);
				}
				break;
			default:
				break;
			}
		}
	}

	void TweenDoneCallback()
	{
		busyCounter--;
	}

	public bool IsBusy()
	{
		return (busyCounter > 0);
	}

	public Transform GetLootGemTransform()
	{
		if (iconImage != null)
			return iconImage.transform;

		return transform;
	}

	/// <summary>
	/// A maxed icon has its max label enabled, so it counts as not visible here.
	/// </summary>
	public bool IsVisible()
	{
		return (iconImage != null && iconImage.enabled) && (maxText == null || (maxText.enabled == false));
	}

	public void Hide()
	{
		Init(false, false, false, false, owner, false);
	}

	public void LaunchAddFX()
	{
		gameObject.InstantiateAsChild(Singleton<BattleHudVFXController>.Instance.FlyAddPrefab);
	}
}
