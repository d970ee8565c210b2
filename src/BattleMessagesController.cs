using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// The battle's messages over the board: the power move banner (name, description and icon of the
/// ability or item being used), the opponent's "taking turn" message, the reshuffle and frozen
/// board notices, and the damage labels over the wrestlers. Tween callbacks are called at once
/// when a tween is not set, so the battle never waits on a missing message.
/// </summary>
public class BattleMessagesController : Singleton<BattleMessagesController>
{
	[Header("Power move banner")]
	public GameObject PowerMoveBannerRoot;
	public LORNETIATextMeshProUGUI PowerMoveNameText;
	public LORNETIATextMeshProUGUI PowerMoveDescText;
	public Image PowerMoveBannerInterior;
	public Image PowerMoveIcon;
	// The opponent's banner flies from the ability icon on the opponent's portrait.
	public Transform OpponentAbilityIconRoot;
	// Indexed by the owner's PlayerType value.
	public UITweenController[] PowerMoveShowTweens = new UITweenController[0];
	public UITweenController ConsumableShowTween;
	public UITweenController PowerMoveHideTween;

	[Header("Turn and board")]
	public GameObject OpponentTakingTurnRoot;
	public UITweenController OpponentTakingTurnShowTween;
	public UITweenController OpponentTakingTurnHideTween;
	public UITweenController ReshuffleTween;
	public GameObject FrozenBoardStartRoot;

	[Header("Damage labels")]
	public DamageIndicator DamageLabelPrefab;
	// Indexed by the damaged wrestler's team.
	public Transform[] DamageLabelParents = new Transform[0];

	public bool IsBannerShowing { get; private set; }
	public bool IsOpponentTakingTurnShowing { get; private set; }

	public void SetPowerMoveText(string moveName, string moveDesc, PlayerType owner, bool isConsumable)
	{
		if (PowerMoveNameText != null)
		{
			PowerMoveNameText.text = moveName;
		}
		if (PowerMoveDescText != null)
		{
			PowerMoveDescText.text = isConsumable ? string.Empty : moveDesc;
		}
	}

	public void SetAbilityIconPosition(PlayerType owner, Vector3 position)
	{
		if (OpponentAbilityIconRoot != null && owner == PlayerType.Opponent)
		{
			OpponentAbilityIconRoot.position = position;
		}
	}

	/// <summary>
	/// Colours the banner for the ability's gem and shows its move card icon.
	/// </summary>
	public void SetAbilityBannerLook(PlayerType owner, Color interiorColor, string iconTexture)
	{
		if (PowerMoveBannerInterior != null)
		{
			PowerMoveBannerInterior.color = interiorColor;
		}
		if (PowerMoveIcon != null && !string.IsNullOrEmpty(iconTexture))
		{
			PowerMoveIcon.sprite = Resources.Load<Sprite>(iconTexture);
		}
	}

	/// <summary>
	/// Shows the banner with what SetPowerMoveText and SetAbilityBannerLook set; an item uses its
	/// own tween and shows no description.
	/// </summary>
	public void ShowBannerPowerMove(bool isConsumable, PlayerType owner, bool hideDescription)
	{
		IsBannerShowing = true;
		SetActive(PowerMoveBannerRoot, true);
		if (PowerMoveDescText != null)
		{
			PowerMoveDescText.gameObject.SetActive(!hideDescription);
		}
		int index = owner != null ? owner.IntValue : 0;
		UITweenController tween = isConsumable ? ConsumableShowTween : (index < PowerMoveShowTweens.Length ? PowerMoveShowTweens[index] : null);
		if (tween != null)
		{
			tween.Play();
		}
	}

	public void HideAbilityBanner()
	{
		if (!IsBannerShowing)
		{
			return;
		}
		IsBannerShowing = false;
		if (PowerMoveHideTween != null)
		{
			PowerMoveHideTween.PlayWithCallback(() => SetActive(PowerMoveBannerRoot, IsBannerShowing));
		}
		else
		{
			SetActive(PowerMoveBannerRoot, false);
		}
	}

	/// <summary>
	/// Shows the opponent's "taking turn" message; callback is called when it is in.
	/// </summary>
	public void ShowOpponentTakingTurn(EventDelegate.Callback callback)
	{
		IsOpponentTakingTurnShowing = true;
		SetActive(OpponentTakingTurnRoot, true);
		PlayOrCall(OpponentTakingTurnShowTween, callback);
	}

	/// <summary>
	/// Hides the message; callback is called when it is out, also when it was not shown.
	/// </summary>
	public void HideOpponentTakingTurn(EventDelegate.Callback callback = null)
	{
		if (!IsOpponentTakingTurnShowing)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		IsOpponentTakingTurnShowing = false;
		PlayOrCall(OpponentTakingTurnHideTween, delegate
		{
			SetActive(OpponentTakingTurnRoot, IsOpponentTakingTurnShowing);
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void PlayReshuffle()
	{
		if (ReshuffleTween != null)
		{
			ReshuffleTween.Play();
		}
	}

	/// <summary>
	/// The notice that the board is frozen while the opponent plays.
	/// </summary>
	public void ShowFrozenBoardStart(bool show)
	{
		SetActive(FrozenBoardStartRoot, show);
	}

	/// <summary>
	/// A floating number over the damaged wrestler: red for damage, green for healing (a negative
	/// amount). spriteTag is the status effect icon put before the number, e.g. for bleed.
	/// </summary>
	public void SpawnDamageLabel(PlayerState attacker, PlayerState target, int amount, string spriteTag = null)
	{
		if (DamageLabelPrefab == null || target == null)
		{
			return;
		}
		int teamIndex = target.Type != null ? target.Type.IntValue : 0;
		DamageIndicator label = Instantiate(DamageLabelPrefab);
		if (teamIndex < DamageLabelParents.Length && DamageLabelParents[teamIndex] != null)
		{
			label.transform.SetParent(DamageLabelParents[teamIndex], false);
		}
		label.Setup(teamIndex, amount);
		if (!string.IsNullOrEmpty(spriteTag) && label.damageLabel != null)
		{
			label.damageLabel.text = spriteTag + label.damageLabel.text;
		}
	}

	static void PlayOrCall(UITweenController tween, EventDelegate.Callback callback)
	{
		if (tween != null)
		{
			tween.PlayWithCallback(callback);
		}
		else if (callback != null)
		{
			callback();
		}
	}

	static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
