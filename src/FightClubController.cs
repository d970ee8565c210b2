using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// The fight card screen: the player fills the card's lineup with superstars (by hand or by
/// autofill), sees the reward tier that the lineup's talent reaches, and joins, after which the
/// card's map opens. Leaving with an unsaved lineup asks first; a menu change asked for meanwhile
/// waits in postLeaveActionType and runs through onPostLeaveActionWithType once the screen has
/// gone.
/// </summary>
public class FightClubController : UIScreen
{
	public const string prefabName = "frontEnd_fight_card";
	public const string INFO_FIGHT_CARD = "fightCard";

	public static event Action<MenuType, UIScreen.ScreenInfo, string> onPostLeaveActionWithType;

	public FightCardCharacterTileScript[] CharacterBlades;
	public GameObject CharacterBladePrefab;
	public Transform CharacterBladeParent;
	public LORNETIATextMeshProUGUI TitleText;
	public LORNETIATextMeshProUGUI TalentText;
	public LORNETIATextMeshProUGUI RewardTierText;
	public UIButtonArtSpawner JoinButtonArt;

	public MenuType postLeaveActionType;
	public UIScreen.ScreenInfo postLeaveActionScreenInfo;
	public bool isLeaveAlreadyConfirmed;
	// Set when the screen goes because another one was asked for, not by the player's back.
	public bool navAway;

	public FightCard CurrentFightCard { get; private set; }

	// Opened from the feud hub ("isFactionFeud"): the lineup is the player's feud team, joined with
	// a feud token.
	bool mIsFactionFeud;

	public int CurrentRewardTier { get; private set; }

	public int lastKnownTalent { get; private set; }

	// The lineup being built, one place a slot; null places are empty.
	readonly List<WrestlerItem> mLineup = new List<WrestlerItem>();
	bool mAutofilled;
	bool mUpdateBuckets = true;
	int mSelectedSlot = -1;

	public List<WrestlerItem> Lineup
	{
		get
		{
			return mLineup;
		}
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		CurrentFightCard = info.TryGet<FightCard>(INFO_FIGHT_CARD);
		mIsFactionFeud = info.TryGet<bool>("isFactionFeud");
		isLeaveAlreadyConfirmed = false;
		navAway = false;
		mAutofilled = false;
		mUpdateBuckets = true;
		mLineup.Clear();
		if (CurrentFightCard != null)
		{
			foreach (WrestlerItem wrestler in CurrentFightCard.Wrestlers)
			{
				mLineup.Add(wrestler);
			}
			while (mLineup.Count < CurrentFightCard.SlotCount)
			{
				mLineup.Add(null);
			}
			if (TitleText != null && CurrentFightCard.League != null)
			{
				TitleText.text = LORNETIALocalization.Get(CurrentFightCard.League.Name);
			}
		}
		FactionFeudManager feud = Singleton<FactionFeudManager>.Instance;
		if (mIsFactionFeud && feud.curPlayerRoster != null && feud.curPlayerRoster.wrestlerTeams.Length > 0)
		{
			mLineup.AddRange(feud.curPlayerRoster.wrestlerTeams[0]);
			if (TitleText != null)
			{
				TitleText.text = LORNETIALocalization.Get(feud.curFactionFeud.Name);
			}
		}
		PopulateBlades();
		return base.PushRoutine(info);
	}

	public override void OnFocus()
	{
		mUpdateBuckets = true;
		UpdateBuckets();
		base.OnFocus();
	}

	public bool IsAutofill()
	{
		return mAutofilled;
	}

	/// <summary>
	/// Keeps the talent and reward tier as they are until the screen has focus again.
	/// </summary>
	public void preventUpdateBuckets()
	{
		mUpdateBuckets = false;
	}

	bool IsJoined
	{
		get
		{
			return CurrentFightCard != null && CurrentFightCard.IsJoined;
		}
	}

	/// <summary>
	/// Draws the lineup on the blades, making blades where the prefab has too few.
	/// </summary>
	public void PopulateBlades()
	{
		if (CharacterBlades == null || CharacterBlades.Length < mLineup.Count)
		{
			List<FightCardCharacterTileScript> blades = new List<FightCardCharacterTileScript>(CharacterBlades ?? new FightCardCharacterTileScript[0]);
			while (blades.Count < mLineup.Count)
			{
				GameObject go = CharacterBladePrefab != null && CharacterBladeParent != null
					? CharacterBladeParent.InstantiateAsChild(CharacterBladePrefab) : new GameObject("Blade" + blades.Count);
				FightCardCharacterTileScript blade = go.GetComponent<FightCardCharacterTileScript>() ?? go.AddComponent<FightCardCharacterTileScript>();
				blades.Add(blade);
			}
			CharacterBlades = blades.ToArray();
		}
		for (int i = 0; i < CharacterBlades.Length; i++)
		{
			FightCardCharacterTileScript blade = CharacterBlades[i];
			blade.SlotIndex = i;
			blade.onClick = OnClickBlade;
			blade.gameObject.SetActive(i < mLineup.Count);
			if (i < mLineup.Count)
			{
				blade.FightCardSetWrestler(mLineup[i], IsJoined, true);
			}
		}
		UpdateBuckets();
	}

	/// <summary>
	/// Sums the lineup's talent and finds the reward tier it reaches: the highest tier whose
	/// MinTalent it meets, counted from 0.
	/// </summary>
	void UpdateBuckets()
	{
		if (!mUpdateBuckets || CurrentFightCard == null)
		{
			return;
		}
		int talent = 0;
		foreach (WrestlerItem wrestler in mLineup)
		{
			if (wrestler != null)
			{
				talent += wrestler.Talent;
			}
		}
		lastKnownTalent = talent;
		CurrentRewardTier = 0;
		int index = 0;
		foreach (string id in CurrentFightCard.Data.RewardTierIDs)
		{
			FightCardRewardsData tier = DataManagerCore<FightCardRewardsDataManager, FightCardRewardsData>.Instance.GetData(id, true);
			if (tier != null && tier.MinTalent <= talent)
			{
				CurrentRewardTier = index;
			}
			index++;
		}
		if (TalentText != null)
		{
			TalentText.text = talent.ToString();
		}
		if (RewardTierText != null)
		{
			RewardTierText.text = (CurrentRewardTier + 1).ToString();
		}
		if (JoinButtonArt != null)
		{
			JoinButtonArt.UpdateButtonInteractivity(!IsJoined && mLineup.Exists(w => w != null));
		}
	}

	void OnClickBlade(FightCardCharacterTileScript blade)
	{
		mSelectedSlot = blade.SlotIndex;
	}

	/// <summary>
	/// The player's superstars that may still go in the lineup: not in it, not in another card.
	/// </summary>
	public List<WrestlerItem> GetAvailableWrestlers()
	{
		List<WrestlerItem> list = new List<WrestlerItem>();
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (wrestler != null && !wrestler.InFightCard && !mLineup.Contains(wrestler))
			{
				list.Add(wrestler);
			}
		}
		return list;
	}

	/// <summary>
	/// Puts the superstar in the place last tapped, or the first empty one; null empties it.
	/// </summary>
	public void SetSlotWrestler(WrestlerItem wrestler)
	{
		if (IsJoined)
		{
			return;
		}
		int slot = mSelectedSlot >= 0 && mSelectedSlot < mLineup.Count ? mSelectedSlot : mLineup.IndexOf(null);
		if (slot < 0)
		{
			return;
		}
		mLineup[slot] = wrestler;
		mSelectedSlot = -1;
		mAutofilled = false;
		PopulateBlades();
	}

	/// <summary>
	/// Fills the empty places with the strongest superstars available.
	/// </summary>
	public void OnClickAutofill()
	{
		if (IsJoined)
		{
			return;
		}
		List<WrestlerItem> available = GetAvailableWrestlers();
		available.Sort((a, b) => b.Talent.CompareTo(a.Talent));
		int next = 0;
		for (int i = 0; i < mLineup.Count && next < available.Count; i++)
		{
			if (mLineup[i] == null)
			{
				mLineup[i] = available[next++];
			}
		}
		mAutofilled = true;
		PopulateBlades();
	}

	/// <summary>
	/// Joins with the lineup: hurt superstars are offered healing first (the join then goes on from
	/// the heal), else the join is confirmed in the fight card modals.
	/// </summary>
	public void OnClickJoin()
	{
		if (CurrentFightCard == null || IsJoined || !mLineup.Exists(w => w != null))
		{
			return;
		}
		List<WrestlerItem> hurt = mLineup.FindAll(w => w != null && w.CalculateCurrentHP() < w.HP);
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(FightClubModalsScript.infoFightCard, CurrentFightCard);
		if (hurt.Count > 0)
		{
			info.Add(FightClubModalsScript.infoModalMode, FightClubModalsScript.modalModes.healConfirm);
			info.Add(FightClubModalsScript.infoCurrentWrestlers, hurt);
			info.Add(FightClubModalsScript.infoPackCost, hurt.Count);
			info.Add(FightClubModalsScript.infoDoJoin, true);
		}
		else
		{
			List<string> ids = new List<string>();
			foreach (WrestlerItem wrestler in mLineup)
			{
				ids.Add(wrestler == null ? string.Empty : wrestler.UniqueId);
			}
			info.Add(FightClubModalsScript.infoModalMode, FightClubModalsScript.modalModes.joinConfirm);
			info.Add(FightClubModalsScript.infoJoinWrestlers, ids);
			info.Add(FightClubModalsScript.infoIsAutofill, mAutofilled);
		}
		Singleton<UIManager>.Instance.QueuePush(FightClubModalsScript.prefabName, info);
	}

	/// <summary>
	/// Joins the feud's brawl with the lineup and the token: the feud modals confirm it, with the
	/// tokens still needed (none when the player holds the feud's cost); the join then closes this
	/// screen, back to the feud hub.
	/// </summary>
	public void OnClickJoinFeud(string tokenId)
	{
		FactionFeudData feud = Singleton<FactionFeudManager>.Instance.curFactionFeud;
		if (!mIsFactionFeud || feud == null || !mLineup.Exists(w => w != null))
		{
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(FactionFeudModalsScript.infoModalMode, FactionFeudModalsScript.modalModes.joinConfirm);
		info.Add(FactionFeudModalsScript.infoTokenCost, Math.Max(0, feud.costAmount - PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(tokenId)));
		info.Add(FactionFeudModalsScript.infoTokenID, tokenId);
		info.Add(FactionFeudModalsScript.infoJoinWrestlers, mLineup.FindAll(w => w != null).ConvertAll(w => w.Form.ID));
		info.Add(FactionFeudModalsScript.infoConfirmCallback, new Action(() => OnClickLeave(false)));
		Singleton<UIManager>.Instance.QueuePush(FactionFeudModalsScript.prefabName, info);
	}

	/// <summary>
	/// Called by the modals once the server took the join: the card's map opens.
	/// </summary>
	public void OnJoinCallback()
	{
		isLeaveAlreadyConfirmed = true;
		FightCard card = CurrentFightCard;
		CloseScreen();
		if (card != null)
		{
			ModeSelectPVEController.ProceedToCylinderMap(card.League, MenuType.PVECylinderMap, card.difficulty, false);
		}
	}

	/// <summary>
	/// True when leaving now would drop a lineup not yet joined; then the quit modal opens, and
	/// leaving goes on when the player confirms it.
	/// </summary>
	public bool CheckAndShowWarning(bool goingHome)
	{
		if (IsJoined || !mLineup.Exists(w => w != null))
		{
			return false;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(FightClubModalsScript.infoModalMode, FightClubModalsScript.modalModes.quitConfirm);
		info.Add(FightClubModalsScript.infoFightCard, CurrentFightCard);
		info.Add(FightClubModalsScript.infoGoHome, goingHome);
		info.Add(FightClubModalsScript.infoConfirmCallback, new Action(() => OnClickLeave(false)));
		Singleton<UIManager>.Instance.QueuePush(FightClubModalsScript.prefabName, info);
		return true;
	}

	public override void Back()
	{
		OnClickLeave(true);
	}

	/// <summary>
	/// Leaves the screen, asking first when withWarning and the lineup would be lost; then runs the
	/// menu change that waited.
	/// </summary>
	public void OnClickLeave(bool withWarning)
	{
		if (withWarning && !isLeaveAlreadyConfirmed && CheckAndShowWarning(false))
		{
			return;
		}
		isLeaveAlreadyConfirmed = true;
		CloseScreen();
		Action<MenuType, UIScreen.ScreenInfo, string> action = onPostLeaveActionWithType;
		MenuType type = postLeaveActionType;
		UIScreen.ScreenInfo screenInfo = postLeaveActionScreenInfo;
		ResetPostLeaveActions();
		if (action != null && type != MenuType.None)
		{
			action(type, screenInfo, null);
		}
	}

	public void ResetPostLeaveActions()
	{
		postLeaveActionType = MenuType.None;
		postLeaveActionScreenInfo = null;
		onPostLeaveActionWithType = null;
	}
}
