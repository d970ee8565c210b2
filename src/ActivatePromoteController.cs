using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using TMPro;

/// <summary>
/// The popup that activates a superstar (with its group's shards, or with a poster of it) or
/// promotes an owned one to its next rarity (with shards). Show opens it for a mode and the row
/// of the superstar; it shows the price and what the player holds, and its confirm goes to the
/// server. Once done, the superstar's presentation waits for the superstar screen, which opens on
/// it unless it is open already; a results screen under the popup shows the change when it is
/// back in focus.
/// </summary>
public class ActivatePromoteController : PopupContentScreen
{
	public enum Mode
	{
		Activate,
		PosterActivate,
		Promote
	}

	public const string prefabName = "frontEnd_activate_promote";
	public const string ROSTER_SS_PREFAB = "frontEnd_roster_ss";

	public LORNETIATextMeshProUGUI NameText;
	// "held / price" of the shards or posters.
	public LORNETIATextMeshProUGUI CostText;
	public GameObject[] RarityStars;
	public GameObject ConfirmButton;

	Mode mMode;
	WrestlerData mForm;
	bool mSending;

	public Mode CurrentMode
	{
		get { return mMode; }
	}

	public static void Show(Mode mode, string wrestlerId)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("mode", mode);
		info.Add("wrestlerId", wrestlerId);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		mMode = info.Get<Mode>("mode");
		mForm = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(info.Get<string>("wrestlerId"), true);
		mSending = false;
		Populate();
		return base.PushRoutine(info);
	}

	void Populate()
	{
		SetTitle(mMode == Mode.Promote ? "!!ROSTER_PROMOTE" : "!!ROSTER_ACTIVATE");
		if (mForm == null)
		{
			return;
		}
		if (NameText != null)
		{
			NameText.text = LORNETIALocalization.Get(mForm.Name);
		}
		if (CostText != null)
		{
			CostText.text = GetHeld() + " / " + GetPrice();
		}
		int rarity = mMode == Mode.Promote ? mForm.Rarity + 1 : mForm.Rarity;
		if (RarityStars != null)
		{
			for (int i = 0; i < RarityStars.Length; i++)
			{
				if (RarityStars[i] != null)
				{
					RarityStars[i].SetActive(i < rarity);
				}
			}
		}
		if (ConfirmButton != null)
		{
			ConfirmButton.SetActive(CanAfford());
		}
	}

	// The poster that activates the superstar; null when the mode uses none.
	PosterData GetPoster()
	{
		return mMode == Mode.PosterActivate ? Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetPosterDataByWresterId(mForm.ID) : null;
	}

	/// <summary>
	/// The shards (or for a poster activation, posters) that the mode takes.
	/// </summary>
	public int GetPrice()
	{
		if (mForm == null)
		{
			return 0;
		}
		switch (mMode)
		{
			case Mode.PosterActivate:
				return 1;
			case Mode.Promote:
				return mForm.PromotionShardCost;
			default:
				return mForm.UnlockShardCost;
		}
	}

	public int GetHeld()
	{
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		if (mForm == null)
		{
			return 0;
		}
		if (mMode == Mode.PosterActivate)
		{
			return resources.GetPosterCount(GetPoster());
		}
		return mForm.ShardType == null ? 0 : resources.GetCurrencyAmount(mForm.ShardType.ID);
	}

	public bool CanAfford()
	{
		return mForm != null && GetHeld() >= GetPrice();
	}

	public void OnClickConfirm()
	{
		if (mSending || mForm == null)
		{
			return;
		}
		if (!CanAfford())
		{
			string name = mForm.ShardType == null ? string.Empty : mForm.ShardType.CurrencyName;
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!GACHA_NOT_ENOUGH_CURRENCY").Replace("<currency>", name),
				LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY").Replace("<currency>", name).Replace("<purpose>", LORNETIALocalization.Get(mMode == Mode.Promote ? "!!ROSTER_PROMOTE" : "!!ROSTER_ACTIVATE")));
			return;
		}
		mSending = true;
		Session session = SessionManager.Instance.theSession;
		TFServerOp op;
		int messageId;
		switch (mMode)
		{
			case Mode.PosterActivate:
				op = global::Multiplayer.Multiplayer.RecruitWrestler(session, GetPoster().ID, OnDone);
				messageId = 7007;
				break;
			case Mode.Promote:
				WrestlerItem before = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(mForm.ID);
				op = global::Multiplayer.Multiplayer.PromoteWrestler(session, mForm.ID, delegate(bool success, Dictionary<string, object> record)
				{
					if (success && before != null)
					{
						Singleton<EvoSequenceController>.Instance.QueuePromotePresentation(before);
					}
					OnDone(success, record);
				});
				messageId = global::Multiplayer.Multiplayer.PROMOTE_WRESTLER;
				break;
			default:
				op = global::Multiplayer.Multiplayer.ActivateWrestler(session, mForm.ID, OnDone);
				messageId = 7013;
				break;
		}
		ICMultiplayer.Instance.BlockTillMessage(messageId, null, op);
		op.Execute();
	}

	void OnDone(bool success, Dictionary<string, object> record)
	{
		mSending = false;
		if (!success)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!SERVER_ERROR"), LORNETIALocalization.Get("!!WARNING_CONNECTIONERROR_DESC"));
			Populate();
			return;
		}
		WrestlerItem wrestler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestlerBySSGroupID(mForm.GroupID);
		GachaResultController results = Singleton<UIManager>.Instance.TryGetScreen<GachaResultController>();
		if (results != null)
		{
			results.ReserveCharacterActivation(wrestler);
		}
		CloseScreen();
		if (wrestler != null && Singleton<UIManager>.Instance.TryGetScreen<RosterSuperstarHubController>() == null)
		{
			Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SetCurrentWrestler(wrestler);
			UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
			info.Add("wrestler", wrestler);
			Singleton<UIManager>.Instance.QueuePush(ROSTER_SS_PREFAB, info);
		}
	}
}
