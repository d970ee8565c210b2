using System.Collections;
using System.Collections.Generic;
using TMPro;
using MisaFen;

/// <summary>
/// The modal that heals wrestlers when the player has too few health packs: it shows how many
/// packs the heal needs and how many are owned, and the heal button first gets the missing packs
/// (the upsell offers hard currency for them), then heals every wrestler in full on the server.
/// The callback gets the server's answer.
/// </summary>
public class CharacterHealModalController : PopupContentScreen
{
	public enum ModalType
	{
		REGULAR,
		// Opened before a match: the heal lets the wrestlers fight.
		PRE_MATCH
	}

	public const string prefabName = "frontEnd_heal_modal";
	const string infoWrestlers = "wrestlers";
	const string infoMaxHeal = "maxHeal";
	const string infoCallback = "callback";
	const string infoModalType = "modalType";
	const string HEALTH_PACK_ID = "HealthPack";

	public LORNETIATextMeshProUGUI BodyText;
	public LORNETIATextMeshProUGUI PacksNeededText;
	public LORNETIATextMeshProUGUI PacksOwnedText;

	WrestlerItem[] wrestlers = new WrestlerItem[0];
	bool maxHeal;
	MessageCallback callback;
	ModalType modalType;

	public int PacksNeeded { get; private set; }

	public static void OpenHealModal(WrestlerItem[] wrestlers, bool maxHeal, MessageCallback callback, ModalType type)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoWrestlers, wrestlers);
		info.Add(infoMaxHeal, maxHeal);
		info.Add(infoCallback, callback);
		info.Add(infoModalType, type);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		wrestlers = info.TryGet<WrestlerItem[]>(infoWrestlers) ?? new WrestlerItem[0];
		maxHeal = info.TryGet<bool>(infoMaxHeal);
		callback = info.TryGet<MessageCallback>(infoCallback);
		modalType = info.TryGet<ModalType>(infoModalType);
		SetTitle(modalType == ModalType.PRE_MATCH ? "!!HEAL_BEFORE_MATCH_TITLE" : "!!HEAL_TITLE");
		Populate();
		return base.PushRoutine(info);
	}

	void Populate()
	{
		PacksNeeded = 0;
		List<string> names = new List<string>();
		foreach (WrestlerItem wrestler in wrestlers)
		{
			bool isFullHeal;
			PacksNeeded += wrestler.GetMaxHealHealthPackCount(out isFullHeal);
			names.Add(LORNETIALocalization.Get(wrestler.Form.Name));
		}
		if (BodyText != null)
		{
			BodyText.text = LORNETIALocalization.Get("!!HEAL_MODAL_BODY").Replace("<names>", string.Join(", ", names.ToArray()));
		}
		if (PacksNeededText != null)
		{
			PacksNeededText.text = PacksNeeded.ToString();
		}
		if (PacksOwnedText != null)
		{
			PacksOwnedText.text = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack.ToString();
		}
	}

	/// <summary>
	/// Gets the missing packs, then heals; nothing happens when the player turns the upsell down.
	/// </summary>
	public void OnClickHeal()
	{
		int owned = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack;
		if (owned >= PacksNeeded)
		{
			Heal();
			return;
		}
		new UpsellUtils.UpsellJob(HEALTH_PACK_ID, PacksNeeded, false).Start(delegate(bool success)
		{
			if (success)
			{
				Heal();
			}
		}, true);
	}

	void Heal()
	{
		string[] ids = new string[wrestlers.Length];
		for (int i = 0; i < wrestlers.Length; i++)
		{
			ids[i] = wrestlers[i].Form.ID;
		}
		Session session = Singleton<SessionManager>.Instance.theSession;
		TFServerOp op = ids.Length == 1 && !maxHeal
			? Multiplayer.Multiplayer.HealWrestler(session, ids[0], callback)
			: Multiplayer.Multiplayer.HealWrestlerListMax(session, ids, callback);
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(7006, null, op);
		op.Execute();
		CloseScreen();
	}
}
