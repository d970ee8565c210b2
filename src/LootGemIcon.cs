/*
 * Draws one loot-drop slot. A fill bar shows progress from the previous threshold to this slot's
 * threshold, and a loot gem image appears, with an optional check tween, once the threshold is
 * reached. Init must run first to set the index and both bounds; LootGemCounter.Awake does this.
 * Update reads the user team's displayedLootGemCount every frame.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class LootGemIcon : MonoBehaviour
{
	public Image lootGemFill;

	public GameObject lootGemImage;

	public UnityEngine.UI.Image background;

	public UnityEngine.UI.Image check;

	public UITweenController checkTween;

	private int lootIndex;

	/// <summary>
	/// Starts at -1, so the first Update always applies the reached or unreached state.
	/// </summary>
	private int isChecked = -1;

	private int requiredLootGemCount = -1;

	private int progressStart = -1;

	public LootGemIcon()
	{
	}

	public void Init(int idx)
	{
		this.lootIndex = idx;
		if (this.check != null)
		{
			this.check.gameObject.SetActive(false);
		}
		// Slot 0 spans 0 up to the first threshold, slot 1 spans the first to the second, and any
		// other index spans the second to the third.
		this.requiredLootGemCount = (idx == 0 ? MiscParams.OneLootDropReq :
			(idx == 1 ? MiscParams.TwoLootDropReq : MiscParams.ThreeLootDropReq));
		this.progressStart = (idx == 0 ? 0 :
			(idx == 1 ? MiscParams.OneLootDropReq : MiscParams.TwoLootDropReq));
	}

	private void Update()
	{
		WPGame.TeamInfo team = (!Singleton<WPGame>.HasInstance ? null :
			Singleton<WPGame>.Instance.GetTeam(MisaFen.PlayerType.User));
		if (team == null)
		{
			return;
		}
		int num = (int)team.displayedLootGemCount;
		// A threshold of zero or less is never treated as reached.
		int num1 = (this.requiredLootGemCount <= 0 || num < this.requiredLootGemCount ? 0 : 1);
		if (num1 != this.isChecked)
		{
			this.isChecked = num1;
			if (num1 == 1 && this.checkTween != null)
			{
				this.checkTween.Play();
			}
			if (this.lootGemImage != null)
			{
				this.lootGemImage.gameObject.SetActive((num1 > 0));
			}
		}
		// With bounds 5 and 10 and 7 gems, the fill is (7-5)/(10-5) = 0.4; counts below the start
		// are clamped to 0.
		float single = (this.requiredLootGemCount <= 0 ? 0f :
			Mathf.Max(0f, (float)(num - this.progressStart) /
			(float)(this.requiredLootGemCount - this.progressStart)));
		if (this.lootGemFill != null)
		{
			this.lootGemFill.fillAmount = single;
		}
	}
}
