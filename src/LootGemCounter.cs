/*
 * Shows the player team's progress toward loot drops as a gem count over the next threshold, and
 * turns destroyed-gem counts into a number of earned loot drops. Awake gives each LootGemIcon its
 * slot index before the singleton base runs. Update polls the user team's lootGemCount every frame
 * and rebuilds the label only when that count changes. The static helpers count how many of the
 * three configured thresholds a gem count reaches. That count picks the label's denominator and
 * the next icon to target.
 */
using MisaFen;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LootGemCounter : MisaFen.Singleton<LootGemCounter>
{
	public LootGemIcon[] lootGemIcons;

	public LootGemIcon mainLootGemIcon;

	public TMPro.LORNETIATextMeshProUGUI counterLabel;

	public UnityEngine.UI.Image lootIcon;

	public UnityEngine.UI.Image countGlow;

	public UIToolTipController.Config tooltipConfig;

	/// <summary>
	/// This sentinel differs from any real count, so the first Update that finds a game always
	/// writes the label.
	/// </summary>
	private int lootGemCount = -12345;

	private UnityEngine.Sprite goldLootSprite;

	public LootGemCounter()
	{
	}

	protected override void Awake()
	{
		for (int i = 0; i < (int)this.lootGemIcons.Length; i++)
		{
			if (this.lootGemIcons[i] != null)
			{
				this.lootGemIcons[i].Init(i);
			}
		}
		// If the shared holder has no gold icon, goldLootSprite stays null and Update's sprite
		// swap is skipped.
		if (SharedSpritesHolder.Instance.GoldLootIcon != null)
		{
			this.goldLootSprite = SharedSpritesHolder.Instance.GoldLootIcon;
		}
		base.Awake();
	}

	private void Update()
	{
		if (!Singleton<WPGame>.HasInstance)
		{
			return;
		}
		string str = string.Empty;
		// The loot gems that the player's team has matched; the "/" label pairs it with a gem
		// threshold.
		WPGame.TeamInfo team = Singleton<WPGame>.Instance.GetTeam(MisaFen.PlayerType.User);
		int earnedLootCount = (team == null ? 0 : (int)team.lootGemCount);
		if (earnedLootCount != this.lootGemCount)
		{
			this.lootGemCount = earnedLootCount;
			// With thresholds of 5, 10 and 15 and 7 gems, one threshold is reached, so case 1
			// shows "7/10"; with 3 gems, case 0 shows "3/5".
			switch (LootGemCounter.GetEarnedLootCountForNumDestroyedLootGems(this.lootGemCount))
			{
				case 0:
					str = string.Concat(this.lootGemCount, "/", MiscParams.OneLootDropReq);
					break;
				case 1:
					str = string.Concat(this.lootGemCount, "/", MiscParams.TwoLootDropReq);
					break;
				default:
					// This case covers two or more reached thresholds. The label shows the
					// localized max text once the third threshold is met, and otherwise counts
					// toward it. The icon and glow switch to the gold sprite.
					if (this.lootGemCount >= MiscParams.ThreeLootDropReq)
					{
						str = LORNETIALocalization.Get("!!MAX");
					}
					else
					{
						str = string.Concat(this.lootGemCount, "/", MiscParams.ThreeLootDropReq);
					}
					if (this.goldLootSprite != null)
					{
						if (this.lootIcon != null)
						{
							this.lootIcon.sprite = this.goldLootSprite;
						}
						if (this.countGlow != null)
						{
							this.countGlow.sprite = this.goldLootSprite;
						}
					}
					break;
			}
			if (this.counterLabel != null)
			{
				((TMPro.TMP_Text)this.counterLabel).text = str;
			}
		}
	}

	public LootGemIcon GetNextLootGemTarget(int lootGemCount)
	{
		int earnedLootCountForNumDestroyedLootGems = 
			LootGemCounter.GetEarnedLootCountForNumDestroyedLootGems(lootGemCount);
		// Returns null once the earned count reaches the number of icons; for example, three drops
		// earned with three icons gives null.
		if (earnedLootCountForNumDestroyedLootGems >= (int)this.lootGemIcons.Length)
		{
			return null;
		}
		return this.lootGemIcons[earnedLootCountForNumDestroyedLootGems];
	}

	public static int GetEarnedLootCount()
	{
		return LootGemCounter.GetEarnedLootCountForTeam(0);
	}

	public static int GetEarnedLootCountForTeam(int teamIndex)
	{
		// Returns 0 when no game exists or when the index has no team.
		WPGame.TeamInfo team = (!Singleton<WPGame>.HasInstance ? null :
			Singleton<WPGame>.Instance.GetTeam((MisaFen.PlayerType)teamIndex));
		if (team == null)
		{
			return 0;
		}
		return LootGemCounter.GetEarnedLootCountForNumDestroyedLootGems((int)team.lootGemCount);
	}

	public static int GetEarnedLootCountForNumDestroyedLootGems(int lootGemCount)
	{
		int num = 0;
		int[] oneLootDropReq = new int[] {
			MiscParams.OneLootDropReq,
			MiscParams.TwoLootDropReq,
			MiscParams.ThreeLootDropReq
		};
		for (int i = 0; i < (int)oneLootDropReq.Length; i++)
		{
			// Thresholds of zero or less are skipped and never count as reached; thresholds 5, 10
			// and 0 with 20 gems give 2.
			if ((oneLootDropReq[i] > 0) && (lootGemCount >= oneLootDropReq[i]))
			{
				num++;
			}
		}
		return num;
	}

	public void HACKFixLabel()
	{
		if (this.counterLabel != null)
		{
			// Clearing the label and assigning the same text back makes the text component take a
			// fresh assignment of unchanged content.
			string text = ((TMPro.TMP_Text)this.counterLabel).text;
			((TMPro.TMP_Text)this.counterLabel).text = string.Empty;
			((TMPro.TMP_Text)this.counterLabel).text = text;
		}
	}

	public void OnTapLoot()
	{
		string str = LORNETIALocalization.Get("!!BATTLE_LOOT_TIP");
		Singleton<UIToolTipController>.Instance.Show(base.gameObject,
			this.tooltipConfig, str, -1f, new DateTime?());
	}
}
