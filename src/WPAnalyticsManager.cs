/*
 * Collects gameplay, purchase, progression and navigation data into string-keyed dictionaries and
 * passes each one to the base analytics manager's TrackEvent, while mirroring player properties
 * into the save data's analytics property store. Until Update sees the session, player info and
 * tutorial singletons ready, every TrackEvent, SetProperty, ClearProperty and UpdateProperty call
 * is queued; the queue is replayed once, events first, on a later frame. Several trackers span
 * more than one call: a start, preset or snapshot method fills instance fields (battle info,
 * ability info, weapon entity, stat snapshot, sim counters), and a later Track method reads them,
 * sends the event and resets them. Public static last-transaction fields are attached to the next
 * matching event and then cleared. Segmentation user attributes go to the segmentation manager,
 * and a single delayed coroutine batches their content refresh.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;

using MisaFen;

/// <summary>
/// Relies on Unity's Update, OnDisable and StartCoroutine, so it runs as a component on a scene
/// object; callers reach it through the static Instance property.
/// </summary>
public class WPAnalyticsManager : LORNETIAAnalyticsManager
{
	public const string FACTION_ROLE_NONE = "None";

	#region Properties
	/// <summary>
	/// Holds one TrackEvent call made before the manager was ready, and ProcessPendings replays it
	/// with the same arguments. The parameters dictionary is held by reference, so any change a
	/// caller makes to it before replay appears in the sent event.
	/// </summary>
	private struct PendingEvent
	{
		public PendingEvent(string name, Dictionary<string, object> parameters, string keyOverride)
		{
			this.name = name;
			this.parameters = parameters;
			this.keyOverride = keyOverride;
		}

		public string name;
		public Dictionary<string, object> parameters;
		public string keyOverride;
	}

	/// <summary>
	/// Holds one property call made before the manager was ready. For Set the value is the new
	/// value, for Update it is the delta added at replay time, and the type is only filled in for
	/// Clear.
	/// </summary>
	private struct PendingProperty
	{
		public enum Action
		{
			Set,
			Clear,
			Update
		}

		public PendingProperty(Action action, string name, object value, Type type, string keyOverride)
		{
			this.action = action;
			this.name = name;
			this.value = value;
			this.type = type;
			this.keyOverride = keyOverride;
		}

		public string name;
		public object value;
		public string keyOverride;
		public Type type;
		public Action action;
	}

	// note: If Player table modify, make sure SendClientDataTask can still work..
	// TWMPT-42 - Player Device Properties
	public const string PPT_InternalDevice = "internal_device";
	public const string PPT_SystemMemory = "system_memory";
	public const string PPT_ABGroup = "ab_group";
	public const string PPT_AdsSdkVersion = "ads_sdk_version";
	public const string PPT_GraphicsMemory = "graphics_memory";
	public const string PPT_GpuName = "gpu_name";
	public const string PPT_PushEnabled = "push_enabled";
	// TWMPT-42 - Player Properties
	public const string PPT_PVPPlayed = "num_pvp_played";
	public const string PPT_PVEPlayed = "num_pve_played";
	public const string PPT_PVPWon = "num_pvp_won";
	public const string PPT_PVEWon = "num_pve_won";
	public const string PPT_PlayerID = "player_id";
	public const string PPT_AssetBundle = "asset_bundle";
	public const string PPT_PlayerLevel = "player_level";
	public const string PPT_BattlesCompleted = "battles_completed";
	public const string PPT_BattlesWon = "battles_won";
	public const string PPT_BattlesLost = "battles_lost";
	public const string PPT_CharactersOwned = "characters_owned";
	public const string PPT_HC = "hard_currency_balance";
	public const string PPT_SC = "soft_currency_balance";
	public const string PPT_TotalSpent = "total_spent";
	public const string PPT_Transactions = "transactions";
	public const string PPT_PlayerName = "player_name";
	public const string PPT_AllianceID = "alliance_id";
	public const string PPT_AllianceName = "alliance_name";
	public const string PPT_AllianceRole = "alliance_role";
	public const string PPT_AllianceMembers = "alliance_members";
	public const string PPT_PvpPoints = "pvp_points";
	public const string PPT_EloScore = "elo_score";
	public const string PPT_PosterBalance = "posters_balance";
	public const string PPT_EvoTokens = "evo_tokens";
	public const string PPT_GachaPremium = "premium_gacha_tokens";
	public const string PPT_GachaPVP = "pvp_gacha_tokens";
	public const string PPT_GachaAlliance = "alliance_gacha_tokens";
	public const string PPT_GachaQuest = "quest_gacha_tokens";
	public const string PPT_SkinToken = "skin_mask_currency";
	public const string PPT_AllianceRank = "alliance_rank";
	public const string PPT_Tickets = "tickets";
	public const string PPT_Marketing = "marketing";	// omniture only
	public const string PPT_FirstPlayTime = "first_play_time";	// omnitrure only
	public const string PPT_LORNETIAPlayerID = "server_player_id";

	// Leanplum Segmentation Variables
	public const string LP_HealthPack = "lp.inventory.health_packs";
	public const string LP_Highest_SS = "lp.power.highest";	// this is talent, not power
	public const string LP_HC = "lp.hc";
	public const string LP_SC = "lp.sc";
	public const string LP_SS_Count = "lp.characters.count";
	public const string LP_PlayerRank = "lp.player_level";
	public const string LP_FAILED_COUNT = "lp.failed_same_quest_count";
	public const string LP_COMPLETED_QUEST = "lp.completed_quest";
	public const string LP_COMPLETED_BOOK = "lp.completed_tour";
	public const string LP_COMPLETED_CHAPTER = "lp.completed_circuit";
	public const string LP_SKU = "lp.sku_id";
	public const string LP_Highest_Purchase = "lp.highest_purchase"; // SKU_ID of the last purchase made from the store
	public const string LP_Last_Recruited_SS = "lp.character.activate"; // SSID of the last recruited SS

	/// <summary>
	/// LP_SS_HAVE_CLASS and LP_SS_HAVE hold the same string. TrackLeanPlumCharacterCount appends a
	/// dot and a lowercased gem type name to the first, while TrackLeanPlumCharacterRecruited
	/// writes the whole roster list under the bare key.
	/// </summary>
	public const string LP_SS_HAVE_CLASS = "lp.characters";	// SSGID, return set of SSGID mostly used that user has.
	public const string LP_SS_HAVE = "lp.characters";	// SSID, return set of SSID user has and upgrade too.
	/// <summary>
	/// Used as a key prefix with the rarity number appended directly, with no separator: rarity 3
	/// gives lp.characters.rarity3. LP_SS_HAVE_GEAR builds gear-level keys the same way.
	/// </summary>
	public const string LP_SS_HAVE_RARITY = "lp.characters.rarity"; //{1,2,3,4,....12}
	public const string LP_SS_HAVE_GEAR = "lp.characters.gear"; //{1,2,3,4,....12}

	/// <summary>
	/// Sent with "lp." prefixed by TrackLeanPlumTotalTalent, giving lp.characters.power.total;
	/// LP_TALENT_AVERAGE is prefixed the same way.
	/// </summary>
	public const string LP_TALENT_TOTAL = "characters.power.total";	// HOT FIX: Leanplum converts all values into string, need to using "." to work around KS variable limitations.
	public const string LP_TALENT_AVERAGE = "characters.power.average";	// HOT FIX: Leanplum converts all values into string, need to using "." to work around KS variable limitations.
	/// <summary>
	/// LP_SS_LAST_RECRUIT is the custom event name, while the class and rarity names below get an
	/// "lp." prefix in TrackLeanPlumLastRecruite to become user-attribute keys.
	/// </summary>
	public const string LP_SS_LAST_RECRUIT = "last_recruit";
	public const string LP_SS_CLASS_LAST_RECRUIT = "last_recruit.class";
	public const string LP_SS_RARITY_LAST_RECRUIT = "last_recruit.rarity";
	public const string LP_LAST_PURCHASE = "last_purchase";	// this is for LTV measurements, used using leanplum event name
	public const string LP_LAST_PURCHASE_UA = "lp.last_purchase";	// this is for targeting users based on their last purchase, used as userAttribute

	public const string LP_FILTER_TYPE = "filter_type";	// This is for filtering all entire user data to only the type we want (production, internal, marketing)

	public const string LP_OFFER_SEEN = "lp.offer_seen";
	public const string LP_OFFER_STOCK = "lp.offer_stock";
	public const string LP_OFFER_PURCHASED = "lp.offer_purchased";
	/// <summary>
	/// PlayerPrefs keys for the ';'-joined offer ID lists last sent. Each new list is merged with
	/// the stored one, so the seen and purchased sets only grow across sessions.
	/// </summary>
	public const string LP_OFFER_SEEN_PREF_KEY = "offer_seen_list";
	public const string LP_OFFER_PURCHASED_PREF_KEY = "offer_purchased_list";

	// Leanplum Interstitial Triggers
	public const string LPTRIGGER_MAP = "trigger.interstitial_map";
	public const string LPTRIGGER_AFTERFTUE = "trigger.interstitial_ftue";
	public const string LPTRIGGER_ROSTER = "trigger.interstitial_roster";
	public const string LPTRIGGER_RECRUIT = "trigger.interstitial_recruit";
	public const string LPTRIGGER_PREPSCREEN = "trigger.interstitial_prep";
	public const string LPTRIGGER_STORE = "trigger.interstitial_store";
	public const string LPTRIGGER_QUEST_FAIL = "trigger.interstitial_quest_fail";
	public const string LPTRIGGER_HOME = "trigger.interstitial_home";
	public const string LPTRIGGER_RATING_REQUEST = "trigger.rating_request";
	public const string LPTRIGGER_BATTLE_HUB = "trigger.interstitial_battle_hub";
	public const string LPTRIGGER_PVP_HUB = "trigger.interstitial_pvp";
	public const string LPTRIGGER_EVENTS_HUB = "trigger.interstitial_events";
	public const string LPTRIGGER_INVENTORY_XP_TOKENS = "trigger.interstitial_inventory_xp_tokens";
	public const string LPTRIGGER_INVENTORY_ABILITY_TOKENS = "trigger.interstitial_inventory_ability_tokens";
	public const string LPTRIGGER_INVENTORY_CONSUMABLES = "trigger.interstitial_inventory_consumables";
	public const string LPTRIGGER_GACHA_LIST = "trigger.interstitial_gacha_list";
	public const string LPTRIGGER_GACHA_DETAIL = "trigger.interstitial_gacha_detail";
	public const string LPTRIGGER_FIGHT_CARD = "trigger.interstitial_fight_card";
	public const string LPTRIGGER_SIM_POPUP = "trigger.interstitial_sim";
	public const string LPTRIGGER_GEAR_LEVEL_UP = "trigger.interstitial_gear_level_up";
	public const string LPTRIGGER_PROMOTE = "trigger.interstitial_promote";

	// Leanplum Param
	public const string LP_PARAM_SKU_ID = "param.sku_id";	// Product ID at Store to Analyze
	public const string LP_PARAM_SS_ID = "param.ssid";	// SSID to Analyze
	public const string LP_PARAM_SSG_ID = "param.ssgid";	// SSGID to Analyze
	public const string LP_PARAM_ERA_ID = "param.era";	// EraID to Analyze
	public const string LP_PARAM_CLASS_ID = "param.class";	// ClassID to Analyze
	public const string LP_PARAM_TIER_RARITY = "param.tier_rarity";	// Store Tier for filtering purpose

	// Leanplum Segmentation Variable Pool/Manager
	private Coroutine coUpdateSegmentationVariables;
	#endregion

	/// <summary>
	/// Clearing the handle means the next UpdateSegmentationVariables call starts a new refresh
	/// coroutine instead of treating a handle from before the disable as still pending.
	/// </summary>
	void OnDisable()
	{
		// Since UnityEditor runs script by frame, we need to reset the coroutine handle so it won't complain next time.
		this.coUpdateSegmentationVariables = null;
	}

	#region MisaFen.LORNETIAAnalyticsManager
	/// <summary>
	/// These two lists also act as the readiness flag. While either is non-null, IsPending is true
	/// and calls are queued. ProcessPendings sets both to null; after that, calls go straight to
	/// the base class and nothing is queued again.
	/// </summary>
	private List<PendingEvent> pendingEvents = new List<PendingEvent>();
	private List<PendingProperty> pendingProperties = new List<PendingProperty>();

	/// <summary>
	/// Records the first play time only once: if save data already holds the property, nothing is
	/// overwritten. The time is server UTC with six fractional digits and is written straight to
	/// save data, not through SetProperty, so it is neither queued nor sent to the base class here.
	/// </summary>
	public void StoreFirstPlayTime()
	{	// for omniture's first_play_time
		if (!Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsAnalyticsPropertyExist(PPT_FirstPlayTime))
		{
			string DateHourFormat = "yyyy-MM-dd HH:mm:ss.ffffff";

			DateTime dateTime = TFUtils.ServerTimeUtc;
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetAnalyticsProperty(PPT_FirstPlayTime, dateTime.ToString(DateHourFormat));
		}
	}

	/// <summary>
	/// Typed wrapper over the base GetInstance lookup, so callers can use WPAnalyticsManager
	/// members without casting.
	/// </summary>
	public static new WPAnalyticsManager Instance
	{
		get
		{
			return (WPAnalyticsManager)GetInstance(typeof(WPAnalyticsManager));
		}
	}

	/// <summary>
	/// Starts false and is only ever set to true, by Update, once the required singletons report
	/// ready; nothing in this class sets it back to false.
	/// </summary>
	public override bool IsReady
	{
		get;
		protected set;
	}

	// here are overridden functions from base class MisaFen.LORNETIAAnalyticsManager
	public override void TrackEvent(string name, Dictionary<string, object> parameters = null, string keyOverride = null)
	{
		// Queues the event while the manager is not ready or while the startup queue still exists.
		// Events fired before readiness therefore keep their order and are sent once, on replay.
		if (!IsReady || IsPending)
		{
			pendingEvents.Add(new PendingEvent(name, parameters, keyOverride));
		}
		else
		{
			base.TrackEvent(name, parameters, keyOverride);
		}
	}

	// set value in analytics as well as player info in data manager
	public override void SetProperty(string name, object value, string keyOverride = null)
	{
		if (!IsReady || IsPending)
		{
			// The save-data mirror is not written for a queued set, so GetProperty keeps returning
			// the old value until replay performs the set.
			pendingProperties.Add(new PendingProperty(PendingProperty.Action.Set, name, value, null, keyOverride));
		}
		else
		{
			base.SetProperty(name, value, keyOverride);
			// The same value is written to the player's save data, which is what GetProperty reads
			// back and what UpdateProperty adds its delta to.
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetAnalyticsProperty(name, value);
		}
	}

	// this function will return null when try to get non-exist property
	public override object GetProperty(string name, Type type, string keyOverride = null)
	{
		// return null while it ain't ready to make a call
		if (!IsReady)
		{
			// Only IsReady is checked here, not IsPending. During the frame between readiness and
			// replay, reads succeed but do not yet reflect queued sets.
			return null;
		}

		object property = null;
		// Reads only the save-data mirror, never the base class; a missing property leaves the
		// result null. The type and keyOverride arguments play no part in the lookup.
		Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.TryGetAnalyticsProperty(name, out property);
		return property;
	}

	// remove property from both analytics and player info
	public override void ClearProperty(string name, Type type, string keyOverride = null)
	{
		// Follows the same queueing rule as SetProperty. The type is kept in the queued entry
		// because the base ClearProperty takes it on replay.
		if (!IsReady || IsPending)
		{
			pendingProperties.Add(new PendingProperty(PendingProperty.Action.Clear, name, null, type, keyOverride));
		}
		else
		{
			base.ClearProperty(name, type, keyOverride);
			// Also removes the mirrored value, so a later UpdateProperty on this name starts again
			// from zero.
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ClearAnalyticsProperty(name);
		}
	}

	// here are new functions that out of interface, but we are required to use them by WPM
	public void UpdateProperty(string name, object delta, string keyOverride = null)
	{
		if (!IsReady || IsPending)
		{
			// A queued update keeps only the delta. The current value is read at replay time,
			// after any earlier queued sets are applied, because properties replay in call order.
			pendingProperties.Add(new PendingProperty(PendingProperty.Action.Update, name, delta, null, keyOverride));
		}
		else
		{
			// The runtime type of the delta decides the arithmetic. Only int, float and double are
			// handled; any other type leaves the value null, so nothing is written.
			Type type = delta.GetType();
			object value = null;
			if (type == typeof(int))
			{
				// A missing property counts as zero. Example: stored 3 plus delta 2 gives 5, which
				// SetProperty sends and mirrors. The unboxing cast needs the stored value to have
				// the same type as the delta.
				value = ((int)(GetProperty(name, type, keyOverride) ?? 0)) + (int)delta;
			}
			else if (type == typeof(float))
			{
				value = ((float)(GetProperty(name, type, keyOverride) ?? 0f)) + (float)delta;
			}
			else if (type == typeof(double))
			{
				value = ((double)(GetProperty(name, type, keyOverride) ?? 0d)) + (double)delta;
			}

			if (value != null)
			{
				SetProperty(name, value, keyOverride);
			}
		}
	}

	private void Update()
	{
		if (!IsReady)
		{
			// Readiness needs the session manager to exist and be enabled, player info and the
			// tutorial controller to exist, and player info to report ready. The check repeats
			// every frame until it first passes.
			IsReady = Singleton<SessionManager>.HasInstance && Singleton<SessionManager>.Instance.enabled
				&& Singleton<PlayerInfoScript>.HasInstance && Singleton<TutorialController>.HasInstance
				&& Singleton<PlayerInfoScript>.Instance.IsReady();
		}
		else if (IsPending)
		{
			// Runs on the frame after readiness is reached, because the else branch is skipped on
			// the frame IsReady first becomes true. Calls made in between still queue behind the
			// earlier ones.
			ProcessPendings();
		}
	}

	/// <summary>
	/// True from construction until ProcessPendings sets both lists to null, and false permanently
	/// after that.
	/// </summary>
	protected bool IsPending
	{
		get
		{
			return pendingEvents != null || pendingProperties != null;
		}
	}

	private void ProcessPendings()
	{
		// Both fields are set to null before replaying. The replayed TrackEvent, SetProperty,
		// ClearProperty and UpdateProperty calls then see IsPending false and reach the base
		// class, instead of queueing again into the list being iterated.
		List<PendingEvent> _pendingEvents = pendingEvents;
		pendingEvents = null;

		List<PendingProperty> _pendingProperties = pendingProperties;
		pendingProperties = null;

		// All queued events are sent before any queued property change, so event and property
		// calls that were interleaved are not replayed in their original relative order.
		foreach (PendingEvent evt in _pendingEvents)
		{
			TrackEvent(evt.name, evt.parameters, evt.keyOverride);
		}
		_pendingEvents = null;

		// Each entry goes back through the public method for its action, so an Update entry
		// computes its new value from save data as it stands after the earlier entries.
		foreach (PendingProperty prop in _pendingProperties)
		{
			switch (prop.action)
			{
				case PendingProperty.Action.Set:
					SetProperty(prop.name, prop.value, prop.keyOverride);
					break;
				case PendingProperty.Action.Update:
					UpdateProperty(prop.name, prop.value, prop.keyOverride);
					break;
				case PendingProperty.Action.Clear:
					ClearProperty(prop.name, prop.type, prop.keyOverride);
					break;
			}
		}
		_pendingProperties = null;
	}
	#endregion


	/// <summary>
	/// The proposal enums are sent by member name through ToString, so renaming a member changes
	/// the value recorded in the offer event.
	/// </summary>
	public enum ProposalLocationType
	{
		store,
		roster,
		loot,
		map,
		pvp,
		battle,
		faction,
		home,
	}

	public enum ProposalType
	{
		offer,
		cash,
		gold,
		health,
		fight_card,
	}

	public enum ProposalActionType
	{
		load,
		open,
		accept,
		decline,
		complete,
	}

	public enum FightCardProgress
	{
		start,
		end,
		forfiet,
		sim,
	}

	public enum PaymentVerificationContext
	{
		purchase_attempt,
		purchase_complete,
	}

	/// <summary>
	/// Pairs a location with a free-form context string for the TrackProposal_* wrappers. When a
	/// wrapper gets null instead, it records location home and context "unknown".
	/// </summary>
	public class ProposalContext
	{
		public ProposalLocationType location;
		public string context;

		public const string descContinue = "continue";
		public const string descRevive = "revive";
		public const string descLoot = "loot";
		public const string descStore = "store";
		public const string descResetDefense = "reset_defense";
		public const string descClearCooldown = "clear_cooldown";
		public const string descPurchaseLogo = "purchase_logo";
		public const string descPurchaseSkin = "purchase_skin";

		public ProposalContext(ProposalLocationType inLocation, string inContext)
		{
			location = inLocation;
			context = inContext;
		}
	}

	public const string EventFightCard = "fight_card";
	/// <summary>
	/// Set by callers before TrackFightCard, which attaches it as the transaction ID and then
	/// clears it, so each value is used for one fight-card event only.
	/// </summary>
	public static string lastInvasionTransaction;
	public const string EventContract = "contract";
	public const string EventPaymentVerification = "payment_verification";

	// this function need to be called after every interactions with fight card.
	public void TrackFightCard(FightCardProgress progress, string transactionId, string tournamentId, int rewardTier,
								int superstarsFilled, int lockedPower, bool? autoFill=null, int? entryFee=null)
	{
		// The optional keys autofill and entry_fee are added only when the nullable arguments have
		// values. reward_tier is the integer as decimal text, so 2 becomes "2".
		Dictionary<string, object> Dict = new Dictionary<string, object>();

		Dict["type"] = progress.ToString();

		if(autoFill != null)
		{
			Dict["autofill"] = autoFill;
		}

		Dict["superstars_filled"] = superstarsFilled;
		Dict["tournament_id"] = tournamentId;

		if(entryFee != null)
		{
			Dict["entry_fee"] = entryFee;
		}

		string reward_tier = rewardTier.ToString();
		if(!string.IsNullOrEmpty(reward_tier))
		{
			Dict["reward_tier"] = reward_tier;
		}

		Dict["squad_power"] = lockedPower;
		Dict["invasion_id"] = transactionId;

		// Two IDs are sent: invasion_id comes from the argument, and transaction_id comes from the
		// static last transaction, which may be null.
		Dict[ParamTransId] = lastInvasionTransaction;
		TrackEvent(EventFightCard, Dict);
		lastInvasionTransaction = null;
	}

	/// <summary>
	/// Sends one contract event of type "collect". The timer key takes the seconds until the next
	/// claim, and time_to_collect takes the seconds the claim was already available.
	/// </summary>
	public void TrackCashContractClaim(string gameSku, int secondsSinceAvailable, int nextAvailableSeconds, int bagsCollected, int totalBags)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict["type"] = "collect";
		dict[ParamPaymentGameSku] = gameSku;
		dict["timer"] = nextAvailableSeconds;
		dict["time_to_collect"] = secondsSinceAvailable;
		dict["grab_bags_collected"] = bagsCollected;
		dict["grab_bags_max"] = totalBags;
		TrackEvent(EventContract, dict);
	}

	public void TrackGrabBagOpenItem(GrabBagOpenData openItem, WPAnalyticsTransaction transaction)
	{
		// Starts from the bag ID, so an unknown bag still gets a name. If several database rows
		// share the ID, the last one's display name wins, because the loop does not stop at the
		// first match.
		string bagName = openItem.bagID;
		foreach (GrabBagData bag in DataManagerCore<GrabBagDataManager, GrabBagData>.Instance.GetDatabase())
		{
			if (bag.ID == openItem.bagID)
			{
				bagName = bag.DisplayName;
			}
		}

		// Reported as a game transaction with quantity -1 and balance 0, meaning one bag is
		// consumed.
		TrackGameTransaction(openItem.bagID, bagName, -1, 0, null, transaction);
	}

	public void TrackPaymentVerification(PaymentVerificationContext context, bool success, string package_id, string product_id, string transaction_id, string analytics_id,
										string special="", string special_id="")
	{
		// No event is sent at all when the store product ID is missing.
		if (string.IsNullOrEmpty(product_id)) { return; }

		// These defaults are used when the IAP manager has no product for this ID: currency "USD"
		// with both amounts 0.
		string iap_vc = "USD";
		int iap_lc = 0;
		int iap_uc = 0;

		KFFIAPProduct iAPProduct = LORNETIASingleton<WPIAPManager>.Instance.getProduct(product_id);

		if (iAPProduct != null)
		{
			iap_vc = iAPProduct.currencyCode;
			iap_lc = iAPProduct.priceInCents;
			iap_uc = iAPProduct.priceInCentsUsd;
		}

		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["type"] = context.ToString();
		dict[ParamPaymentAmountUS] = iap_uc;
		dict[ParamPaymentAmountLocal] = iap_lc;
		dict[ParamPaymentLocalCurrencyType] = iap_vc;
		dict[ParamPaymentSpecial] = special;
		dict[ParamPaymentSpecialId] = special_id;
		dict[ParamPaymentStoreSku] = product_id;
		dict[ParamPaymentGameSku] = package_id;
		dict[ParamPaymentPaymentId] = transaction_id;
		dict[ParamPaymentSuccess] = success;
		// Only null becomes "unknown" here; an empty ID is sent as it is, unlike in TrackPayment.
		dict[ParamTransId] = analytics_id ?? "unknown";

		TrackEvent(EventPaymentVerification, dict);
	}

	/// <summary>
	/// Builds the payment extras and forwards everything to the base TrackPayment. It then records
	/// the USD amount as the last purchase for segmentation, whether or not the payment succeeded.
	/// </summary>
	public void TrackPayment(bool success, int _price_usd, string _packageID, string _product_id, string err, bool cancelled, string transaction_id, string _analytics_transaction_id, string _special = "", string _special_id = "", string _receipt="", string _signature = "")
	{
		string productID = _product_id;
		int amount = 0;
		int amount_us = _price_usd;
		string special = _special;
		string _special_id1 = _special_id;
		string packageID = _packageID;
		string receipt = "menu";
		string vc = string.Empty;

		Dictionary<string, object> Dict = new Dictionary<string, object>();
		// A null or empty analytics transaction ID is recorded as "unknown".
		Dict[ParamTransId] = string.IsNullOrEmpty(_analytics_transaction_id) ? "unknown" : _analytics_transaction_id;

		PVPTournamentEntry lastActiveTournamentEntry = ICMultiplayer.lastActiveTournamentEntry;
		if (lastActiveTournamentEntry != null)
		{
			Dict["season_id"] = lastActiveTournamentEntry.SeasonID;
			Dict["tournament_id"] = lastActiveTournamentEntry.TournamentID;
		}

		// A reported success is downgraded to failure when an error string is present or the store
		// transaction ID is empty.
		if (success)
		{
			if (!string.IsNullOrEmpty(err) || string.IsNullOrEmpty(transaction_id))
			{
				success = false;
			}
		}

		if (!string.IsNullOrEmpty(productID))
		{
			KFFIAPProduct iAPProduct = LORNETIASingleton<WPIAPManager>.Instance.getProduct(productID);

			if (iAPProduct != null)
			{
				vc = iAPProduct.currencyCode;
				amount = iAPProduct.priceInCents;
			}
		}

		// Falls back to the USD price when the local price is not positive or no currency code was
		// found, and blanks the currency so a USD figure is not labelled with a local code.
		// Example: an unknown product gives vc "" and amount equal to _price_usd.
		if (amount <= 0 || string.IsNullOrEmpty(vc))
		{
			vc = string.Empty;
			amount = _price_usd;
		}

		// The default for _special_id is an empty string, which is not null, so "standard" only
		// appears when a caller passes null explicitly.
		Dict["sku_type"] = (_special_id1 != null) ? "bundle" : "standard";
		// True only when the product's currency code is exactly "test". After the fallback above,
		// it is false for every product without a local price.
		Dict["is_tester"] = string.Equals(vc, "test");
		Dict["receipt"] = _receipt;
		Dict["signature"] = _signature;
		// The base method's receipt argument gets the local value "menu". The store receipt and
		// signature travel in the extras dictionary instead.
		base.TrackPayment(success, err, amount, amount_us, vc, special, _special_id1, productID, packageID, transaction_id, receipt, Dict);
		TrackLeanPlumLastPurchase(amount_us);
	}

	/// <summary>
	/// The battle event being assembled. TrackBattleStart fills it and sends it as battle.start.
	/// TrackBattleComplete copies selected keys into a new dictionary, sends that, and sets this
	/// field to null. Several setters only act while it is non-null.
	/// </summary>
	private Dictionary<string, object> mBattleTrackInfo;
	/// <summary>
	/// Unix seconds at battle start, used for the duration key. mBattleLoadingStartTime is the Unix
	/// time taken in TrackBattleStart, and mBattleLoadingTime is the gap measured when loading
	/// finishes.
	/// </summary>
	private uint mBattleStartTime;
	private uint mBattleLoadingStartTime;
	private uint mBattleLoadingTime;
	private int mBattlePlayerMovesUsed;
	private DateTime mBattleStartDateTime;
	private DateTime mBattleEndDateTime;
	/// <summary>
	/// Pause time accumulated in milliseconds; SetBattleStartTimeForBattleDataTrack resets it.
	/// </summary>
	private double mBattlePauseTimeMS;
	/// <summary>
	/// Framerate accumulators fed by TrackFramerate: the lowest reported low value, plus the sum
	/// and count of the reported averages. All are reset at battle start, with the minimum seeded
	/// at 120.
	/// </summary>
	private float mBattleMinFPS;
	private float mBattleAvgFPSTotal;
	private int mBattleAvgFPSCount;
	/// <summary>
	/// Currency balances at battle start; the complete event reports the current balances minus
	/// these.
	/// </summary>
	private int mBattleBeginHardCurrency;
	private int mBattleBeginSoftCurrency;
	/// <summary>
	/// Per-slot use counts for three consumable slots; AddBattleConsumableUsed skips this array for
	/// slot indices outside 0..2.
	/// </summary>
	private int[] mBattleConsumablesUsed = new int[3];
	private string mBattleType = string.Empty;
	/// <summary>
	/// Identifier shared by the start and complete events and by TrackBattleAction;
	/// TrackBattleStart sets its format.
	/// </summary>
	private string mBattleID = string.Empty;

	public const string EventBattleComplete = "battle.complete";
	public const string ParamBattleId = "battle_id";
	public const string ParamBattleType = "battle_type";
	public const string ParamLengthMs = "length_ms";
	public const string ParamPauseTimeMs = "pause_time_ms";
	public const string ParamMinFrameRate = "min_frame_rate";
	public const string ParamAvgFrameRate = "avg_frame_rate";
	/// <summary>
	/// Set by callers, attached to the next battle.complete event and then cleared.
	/// </summary>
	public static string lastMatchTransaction;
	/// <summary>
	/// Use count per consumable ID. AddBattleConsumableUsed creates it on first use, and
	/// TrackBattleComplete serializes it and then drops it.
	/// </summary>
	private Dictionary<string, int> BattleConsumableUsed;
	public const string EventBattleStart = "battle.start";

	/// <summary>
	/// Needs a prior TrackBattleStart or SetParametersForBattleDataTrack; otherwise nothing is
	/// sent. The sent dictionary is built fresh, so keys from the start event survive only when
	/// copied explicitly below.
	/// </summary>
	public void TrackBattleComplete(bool _win, int _star_count, int _lootMatches, int _war_score, Dictionary<string, object> score_breakdown, string transactionID="")
	{
		if (mBattleTrackInfo == null){return;}

		// backDict keeps the start-of-battle values. mBattleTrackInfo is replaced so that
		// AttachCharacterData, which writes into that field, fills the new dictionary.
		Dictionary<string, object> backDict = new Dictionary<string, object>(mBattleTrackInfo);
		mBattleTrackInfo = new Dictionary<string, object>();

		// Only a battle that TrackBattleStart labelled "PvP" counts as PvP here.
		bool bPVP = (mBattleType != null && mBattleType.ToString() == "PvP");

		// For PvP, the latest battle reward updates the elo and PvP points properties, and below
		// its rank points become team 1's end elo.
		if (bPVP && ICMultiplayer.lastPVPBattleReward != null)
		{
			SetProperty(PPT_EloScore, ICMultiplayer.lastPVPBattleReward.rankpoint);
			SetProperty(PPT_PvpPoints, ICMultiplayer.lastPVPBattleReward.famepoint);
		}

		// #35349: Track end elo
		int endRankPoints = -1;

		// End elo comes from the PvP reward for PvP battles, or from the tournament player data
		// otherwise; -1 means neither was available.
		if (bPVP && ICMultiplayer.lastPVPBattleReward != null)
		{
			endRankPoints = ICMultiplayer.lastPVPBattleReward.rankpoint;
		}
		else if (!bPVP && ICMultiplayer.lastTournamentPlayerData != null)
		{
			endRankPoints = ICMultiplayer.lastTournamentPlayerData.rankpoint;
		}

		// Only these start keys carry over. Other start-event keys, such as season_id or stage_id,
		// do not appear in the complete event.
		CopyParameter(backDict, mBattleTrackInfo, "mission_number");
		CopyParameter(backDict, mBattleTrackInfo, "team_1_elo_start");
		CopyParameter(backDict, mBattleTrackInfo, "team_2_elo_start");
		CopyParameter(backDict, mBattleTrackInfo, "team_2_power");
		CopyParameter(backDict, mBattleTrackInfo, "tournament_id");
		CopyParameter(backDict, mBattleTrackInfo, "autofill");

		if (endRankPoints >= 0)
		{
			// overwrite end elo
			mBattleTrackInfo["team_1_elo_end"] = endRankPoints;

			// #37043: missing team_2 end elo causes KS to break.  Therefore we're just going to guess the opponent elo
			if (backDict.ContainsKey("team_1_elo_start") && backDict.ContainsKey("team_2_elo_start"))
			{
				// Team 2's end elo is estimated as the mirror of team 1's change. Example: team 1
				// starts at 1000 and ends at 1020, a change of 20; team 2 started at 980, so 960
				// is recorded. The unboxing casts need both start values to be stored as int.
				int elo_change = endRankPoints - (int)backDict["team_1_elo_start"];
				mBattleTrackInfo["team_2_elo_end"] = (int)backDict["team_2_elo_start"] - elo_change;
			}
		}

		mBattleTrackInfo[ParamBattleType] = mBattleType;
		mBattleTrackInfo["load_time"] = mBattleLoadingTime;
		mBattleTrackInfo["score"] = _war_score;
		mBattleTrackInfo["stars"] = _star_count;
		// Written again without any condition, so the key is always present and holds -1 when no
		// end rank points were found.
		mBattleTrackInfo["team_1_elo_end"] = endRankPoints;

		if(_win)
		{
			mBattleTrackInfo["outcome"] = "win";
		}
		else
		{
			mBattleTrackInfo["outcome"] = "lose";
		}

		// Rebuilds the loadout, size, power and per-character entries for both teams from the live
		// game's players, with team 2 taken from the opponent side.
		AttachCharacterData(Singleton<WPGame>.Instance.UserPlayers, mBattleTrackInfo, true);
		AttachCharacterData(Singleton<WPGame>.Instance.OpponentPlayers, mBattleTrackInfo, false);

		// end hp should equal to begin hp
		mBattleTrackInfo["team_1_health_end"] = mBattleTrackInfo["team_1_health_start"];
		mBattleTrackInfo["team_2_health_end"] = mBattleTrackInfo["team_2_health_start"];
		// keep reference
		CopyParameter(backDict, mBattleTrackInfo, "team_1_health_start");
		CopyParameter(backDict, mBattleTrackInfo, "team_2_health_start");

		// original requirement#9273: Loot/Powerups Summary
		// new requirement#28544: resources_change 
		if(this.BattleConsumableUsed != null)
		{
			// Serialized as a JSON object mapping each consumable ID to its use count, then
			// dropped so the next battle starts from an empty tally.
			mBattleTrackInfo["resources_change"] = Json.Serialize(this.BattleConsumableUsed);
			this.BattleConsumableUsed = null;
		}

		mBattleTrackInfo["loot_gems_collected"] = _lootMatches;
		mBattleTrackInfo["level_difficulty"] = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetGameDifficultyAnalyticsText();
		mBattleTrackInfo["position"] = "attacker";
		mBattleTrackInfo[ParamBattleId] = mBattleID;

		// PvP/PvE duration
		mBattleTrackInfo[ParamLengthMs] = (long)(mBattleEndDateTime - mBattleStartDateTime).TotalMilliseconds;

		// #hotfix: pause time
		mBattleTrackInfo[ParamPauseTimeMs] = mBattlePauseTimeMS;

		// #37959: framerate
		if (mBattleAvgFPSCount > 0)
		{
			// Sent only when at least one framerate sample arrived. The average is truncated to an
			// integer: samples 55 and 60 give 115/2 = 57.5, sent as 57.
			mBattleTrackInfo[ParamMinFrameRate] = (int)mBattleMinFPS;
			mBattleTrackInfo[ParamAvgFrameRate] = (int)(mBattleAvgFPSTotal / (float)mBattleAvgFPSCount);
		}

		// Currency change over the battle is the current balance minus the balance captured at
		// battle start, so spending shows as a negative number.
		mBattleTrackInfo[ParamHCChange] = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency - mBattleBeginHardCurrency;
		mBattleTrackInfo[ParamSCChange] = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency - mBattleBeginSoftCurrency;
		mBattleTrackInfo[ParamTransId] = lastMatchTransaction;

		mBattleTrackInfo["num_turns"] = Singleton<WPGame>.Instance.totalTurnCount;
		mBattleTrackInfo["num_abilities_used"] = Singleton<WPGame>.Instance.abilityUsedCount;
		TrackEvent(EventBattleComplete, mBattleTrackInfo);

		lastMatchTransaction = null;

		// Cleared so that later setters, such as SetWinForBattleDataTrack, do nothing until the
		// next battle starts.
		mBattleTrackInfo = null;
	}

	// why there is copy function, since mBattlePreTrackInfo is overwritten after click.
	private void CopyParameter(Dictionary<string, object> _source, Dictionary<string, object> _dist, string _key)
	{
		// Copies only keys that exist, so missing start data produces a missing key rather than a
		// null value.
		if (_source.ContainsKey(_key))
		{
			_dist[_key] = _source[_key];
		}
	}

	/// <summary>
	/// Overload for live game state. It passes each state's wrestler to the WrestlerItem overload,
	/// then overwrites that overload's health_start with the sum of the states' current HP.
	/// </summary>
	private void AttachCharacterData(PlayerState[] _states, Dictionary<string, object> _Dict, bool _player)
	{
		// Each state supplies the wrestler at the same index, so character numbering follows the
		// state order.
		WrestlerItem[] chas = new WrestlerItem[_states.Length];
		for (int i = 0; i < chas.Length; i++)
		{
			chas[i] = _states[i].Wrestler;
		}
		AttachCharacterData(chas, _Dict, _player);

		// Attach StartHP, just in case we need to calculate it.
		int StartHP = 0;
		for (int i = 0; i < chas.Length; i++)
		{
			StartHP += _states[i].HP;
		}

		string team = "team_1_";
		if (!_player) {team = "team_2_";}
		string startKey = team + "health_start";
		// Written to mBattleTrackInfo rather than _Dict; every caller in this class passes that
		// same dictionary.
		mBattleTrackInfo[startKey] = StartHP;
	}


	// conceptually, this function is used to prepare character information for battle data tracking.
	private void AttachCharacterData(WrestlerItem[] _chas, Dictionary<string, object> _Dict, bool _player)
	{
		// Writes team-prefixed keys directly into mBattleTrackInfo: one JSON entry per non-null
		// character (such as team_1_char_N), a JSON loadout list, the character count as size,
		// summed talent as power, and summed current HP as health_start.
		string charToken = "char_";
		string teamToken = "team_1_";
		if (!_player) {teamToken = "team_2_";}

		int loadout_size = 0;
		int total_power = 0;
		int mStartHp = 0;
		var loadout = new List<Dictionary<string, object>>();

		// Null slots are skipped but keep their numbering: with slots 0 and 2 filled, the keys are
		// char_1 and char_3, and size is 2.
		for (int i=0; i<_chas.Length; i++)
		{
			if (_chas[i] != null)
			{
				Dictionary<string, object> tempDict = new Dictionary<string, object>();

				int iChar = i + 1;
				var str_id = charToken + iChar.ToString();

				tempDict["id"] = _chas[i].Form.ID;
				tempDict["class"] = _chas[i].GetClassName();
				tempDict[ParamLevel] = _chas[i].Level;
				tempDict["power"] = _chas[i].Talent.ToString();
				tempDict["gear_level"] = _chas[i].GearLevel;

				var boostKey = "boosts";
				// Active boosts for this character in the current game mode, joined by commas; the
				// key is present only when the lookup returns a list.
				var list = DataManagerCore<BoostDataManager, BoostData>.Instance.GetActiveBoosts(_chas[i].Form, PreMatchUtils.GetGameMode());
				if (list != null)
				{
					var boosts = string.Empty;
					foreach (var Boost in list)
					{
						if (boosts.Length > 0) boosts += ",";

						boosts += Boost.ID;
					}
					tempDict[boostKey] = boosts;
				}

				var wepKey = "weapon";
				if (_chas[i].WeaponSet != null)
				{
					int availWepCount = 0;
					string wepToken = string.Empty;
					// Each filled slot appends "weaponId_variant_level" to a running list, and
					// weapon(slot+1) receives the list so far. Example: the first two slots
					// holding W1 variant 2 level 3 and W2 variant 0 level 1 give weapon1 "W1_2_3"
					// and weapon2 "W1_2_3,W2_0_1".
					for (int j = 0; j < _chas[i].WeaponSet.Length; j++)
					{
						if (_chas[i].WeaponSet[j] == null) { continue; }

						int variantNo = (int)_chas[i].WeaponSet[j].VariantNo;
						// A negative variant number is reported as 0.
						if (variantNo < 0) { variantNo = 0; }
						if (availWepCount++ > 0) { wepToken += ","; }

						wepToken += _chas[i].WeaponSet[j].Weapon.ID + "_" + variantNo.ToString() + "_" + _chas[i].WeaponSet[j].Level.ToString();

						if(!string.IsNullOrEmpty(wepToken))
						{
							tempDict[wepKey+(j+1)] = wepToken;
						}
					}

				}

				loadout.Add(tempDict);

				var key = teamToken + str_id;
				// Each character entry is stored as a JSON string, not as a nested dictionary.
				mBattleTrackInfo[key] = Json.Serialize(tempDict);

				loadout_size++;
				total_power += _chas[i].Talent;

				mStartHp += _chas[i].CalculateCurrentHP();
			}

		}

		var loadoutKey = teamToken + "loadout";
		mBattleTrackInfo[loadoutKey] = Json.Serialize(loadout);

		var key1 = teamToken + "size";
		mBattleTrackInfo[key1] = loadout_size;

		var key2 = teamToken + "health_start";
		mBattleTrackInfo[key2] = mStartHp;

		var key3 = teamToken + "power";
		mBattleTrackInfo[key3] = total_power;
	}

	#region WPAnalyticsManager BattleData Tracking
	// called when player finishes loading.
	public void SetLoadingTimeParametersForBattleDataTrack()
	{
		// Load time in whole seconds since TrackBattleStart started the loading timer; 0 when no
		// battle info exists.
		if (mBattleTrackInfo != null)
		{
			mBattleLoadingTime = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc) - mBattleLoadingStartTime;
		}
		else
		{
			mBattleLoadingTime = 0;
		}
	}

	// called when battle starts.
	public void SetBattleStartTimeForBattleDataTrack()
	{
		// Resets every per-battle accumulator, so pauses, frame samples and currency baselines
		// recorded before this call are discarded.
		mBattleStartTime = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc);
		mBattleStartDateTime = TFUtils.ServerTimeUtc;
		mBattlePauseTimeMS = 0;

		// 120 is the starting minimum, so the first TrackFramerate low value below it replaces it.
		mBattleMinFPS = 120;
		mBattleAvgFPSTotal = 0;
		mBattleAvgFPSCount = 0;

		mBattleBeginHardCurrency = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency;
		mBattleBeginSoftCurrency = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency;
	}

	public void AddBattlePauseTime(float seconds)
	{
		// Seconds become milliseconds before being added: 1.5 s adds 1500.
		mBattlePauseTimeMS += seconds*1000;
	}

	public void AddBattlePlayerMovesUsed()
	{
		// The counter keeps its value between battles; it is written as abilities_used only while
		// battle info exists.
		mBattlePlayerMovesUsed++;

		if (mBattleTrackInfo != null)
		{
			mBattleTrackInfo["abilities_used"] = mBattlePlayerMovesUsed;
		}
	}

	public void AddBattleConsumableUsed(int slotIndex)
	{
		// An out-of-range slot is skipped for the per-slot array but is still counted below under
		// an ID.
		if (slotIndex >= 0 && slotIndex < this.mBattleConsumablesUsed.Length)
			this.mBattleConsumablesUsed[slotIndex]++;

		string consumableId = string.Empty;

		// The ID comes from team 0's consumables. When that list is null or the slot is past its
		// end, the use is counted under the empty-string ID.
		if (Singleton<WPGame>.Instance.Teams[0].Consumables != null && slotIndex < Singleton<WPGame>.Instance.Teams[0].Consumables.Count)
			consumableId = (string)Singleton<WPGame>.Instance.Teams[0].Consumables[slotIndex].consumableId;

		if (this.BattleConsumableUsed == null)
			this.BattleConsumableUsed = new Dictionary<string, int>();

		// Counts per ID: two uses of the same consumable give {id: 2} in resources_change.
		if (this.BattleConsumableUsed.ContainsKey(consumableId))
			this.BattleConsumableUsed[consumableId] = this.BattleConsumableUsed[consumableId] + 1;
		else
			this.BattleConsumableUsed[consumableId] = 1;
	}

	// called when battle finishes.
	public void SetBattleDurationForBattleDataTrack()
	{
		// Duration in whole seconds since SetBattleStartTimeForBattleDataTrack, written only while
		// battle info exists. The end time used for length_ms is recorded either way.
		if (mBattleTrackInfo != null)
		{
			mBattleTrackInfo[ParamDuration] = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc) - mBattleStartTime;
		}

		mBattleEndDateTime = TFUtils.ServerTimeUtc;
	}

	public string GetStoredBattleID()
	{
		object battleId;
		// Returns an empty string when there is no battle info or the info has no ID yet.
		if (mBattleTrackInfo != null && mBattleTrackInfo.TryGetValue(ParamBattleId, out battleId))
		{
			// No battle id is written after SetParametersForBattleDataTrack alone.
			return Convert.ToString(battleId);
		}

		return string.Empty;
	}

	public void SetParametersForBattleDataTrack()
	{	// battle action related tracking is available to FTUE
		// An empty dictionary switches on the setters that check for battle info, without sending
		// a start event or setting a battle ID.
		mBattleTrackInfo = new Dictionary<string, object>();
	}

	public void TrackBattleStart(bool _autoFill = false)
	{
		// Replaces any previous battle info. The loading timer starts here, and
		// SetLoadingTimeParametersForBattleDataTrack closes it.
		mBattleTrackInfo = new Dictionary<string, object>();
		mBattleLoadingStartTime = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc);

		// #35329: Track mission number
		// #37037: Track team power
		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		int num_char_on_team = 1;

		// Normal game mode
		if (!Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
		{
			num_char_on_team = WPGame.GetPlayerWrestlerCount();
		}

		string battle_start_time;
		// Unix seconds as text, which makes the battle ID unique per second.
		battle_start_time = UnityExtensions.UnixTimestamp (TFUtils.ServerTimeUtc).ToString();

		mBattleTrackInfo["autofill"] = _autoFill;
		int opponent_power = -1;

		// PVP
		if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP)
		{
			mBattleType = "PvP";
			// PvP IDs have the form PVP__<opponent ID>__<unix seconds>; other battles use <player
			// name>__<unix seconds>, set further down.
			mBattleID = "PVP__" + Singleton<PlayerInfoScript>.Instance.StateData.PVPOpponent.ID + "__" + battle_start_time;
			mBattleTrackInfo["opponent_id"] = Singleton<PlayerInfoScript>.Instance.StateData.PVPOpponent.ID;
			mBattleTrackInfo["tournament_id"] = ICMultiplayer.lastActiveTournamentEntry != null ? ICMultiplayer.lastActiveTournamentEntry.TournamentID : string.Empty;
			mBattleTrackInfo["season_id"] = ICMultiplayer.lastActiveTournamentEntry != null ? ICMultiplayer.lastActiveTournamentEntry.SeasonID : string.Empty;

			if (Singleton<PlayerInfoScript>.Instance.StateData.RevengeEntry != null)
				mBattleTrackInfo["battle_subtype"] = "revenge";

			// #35537: opponent power
			var offensiveScreen = Singleton<UIManager>.Instance.TryGetScreen<PVPOffensiveSSController>();
			// Opponent elo and power come from the PvP selection screen, and only if that screen
			// is still open with a selected opponent; otherwise team_2_elo_start and team_2_power
			// are left out.
			if (offensiveScreen != null)
			{
				var selectedOpponent = offensiveScreen.selectedOpponent;
				if (selectedOpponent != null)
				{
					mBattleTrackInfo["team_2_elo_start"] = selectedOpponent.elo;
					opponent_power = selectedOpponent.talent;
				}
			}
		}
		// all others
		else
		{
			// Non-PvP battles record the season and tournament of the last active tournament entry
			// when one exists. A faction feud matchup overwrites tournament_id below.
			PVPTournamentEntry currentTournamentEntry = ICMultiplayer.lastActiveTournamentEntry;
			if (currentTournamentEntry != null)
			{
				mBattleTrackInfo["season_id"] = currentTournamentEntry.SeasonID;
				mBattleTrackInfo["tournament_id"] = currentTournamentEntry.TournamentID;
			}

			// The type is chosen in this order: fight card, then faction feud, then PvE. A quest
			// in a limited-time league then overrides any of them.
			if (Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard)
				mBattleType = EventFightCard;
			else if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
			{
				mBattleType = "faction_feud";

				if (Singleton<FactionFeudManager>.Instance.curAllianceMatchup != null && Singleton<FactionFeudManager>.Instance.curOpponentMatchup != null)
				{
					string tournament_id_t0;
					string tournament_id_t1;

					// Team IDs are ordered with CompareTo so that both alliances produce the same
					// tournament ID. Example: alliance "B" against opponent "A" gives "A:B", and
					// so does "A" against "B".
					if (Singleton<FactionFeudManager>.Instance.curAllianceMatchup.teamID.CompareTo(Singleton<FactionFeudManager>.Instance.curOpponentMatchup.teamID) < 0)
					{
						tournament_id_t0 = Singleton<FactionFeudManager>.Instance.curAllianceMatchup.teamID;
						tournament_id_t1 = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.teamID;
					}
					else
					{
						tournament_id_t0 = Singleton<FactionFeudManager>.Instance.curOpponentMatchup.teamID;
						tournament_id_t1 = Singleton<FactionFeudManager>.Instance.curAllianceMatchup.teamID;
					}

					string tournament_id = string.Format("{0}:{1}",tournament_id_t0,tournament_id_t1);
					mBattleTrackInfo["tournament_id"] = tournament_id;
				}
			}
			else
				mBattleType = "PvE";

			// Quest battles record the stage, difficulty and mission number; without a quest, only
			// match_type is written.
			if (quest != null)
			{
				if (quest.League != null && quest.League.LimitedTimeLeague)
					mBattleType = "Limited Time Quest";

				mBattleTrackInfo["stage_id"] = quest.ID;
				mBattleTrackInfo["level_difficulty"] = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetGameDifficultyAnalyticsText();

				if (!string.IsNullOrEmpty(quest.LevelNo))
					mBattleTrackInfo["mission_number"] = quest.LevelNo;
			}
			else if (Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
			{
				// AFAIK, only XvX is supported for faction feud
				mBattleTrackInfo["match_type"] = XvYMatchType.SINGLE.ToString();
			}
			else
				mBattleTrackInfo["match_type"] = "Unknown";

			mBattleID = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName + "__" + battle_start_time;
		}

		mBattleTrackInfo[ParamBattleId] = mBattleID;
		mBattleTrackInfo[ParamBattleType] = mBattleType;

		// #35329: Track team 1 start elo
		mBattleTrackInfo["team_1_elo_start"] = (ICMultiplayer.lastTournamentPlayerData != null) ? ICMultiplayer.lastTournamentPlayerData.rankpoint : 0;

		mBattleTrackInfo[ParamAllianceId] = MisaFen.Singleton<AllianceManager>.Instance.PlayerAlliance.ID;

		// Team 1 always comes from the prepared player wrestlers. Team 2 comes from the opponent
		// list for PvP and faction feud, and otherwise from the quest's last wave.
		AttachCharacterData(Singleton<PlayerInfoScript>.Instance.StateData.PlayerWrestlers, mBattleTrackInfo, true);

		if (Singleton<PlayerInfoScript>.Instance.StateData.IsPVP || Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
		{
			AttachCharacterData(Singleton<PlayerInfoScript>.Instance.StateData.OpponentWrestlers, mBattleTrackInfo, false);
		}
		else
		{
			// Wave indices start at zero, so the last wave is the count minus one: 3 waves gives
			// index 2.
			int waveIndex = Singleton<PlayerInfoScript>.Instance.StateData.GetWaveCount() - 1;
			WrestlerItem[] chas = Singleton<PlayerInfoScript>.Instance.StateData.GetCurrentWaveWrestlers(waveIndex);
			if (chas!=null)
			{
				AttachCharacterData(chas, mBattleTrackInfo, false);
			}
		}

		//#37037: Track team-2 total power
		if (opponent_power >= 0)
		{
			mBattleTrackInfo["team_2_power"] = opponent_power;
		}

		mBattleTrackInfo["position"] = "attacker";

		// Update Player Property - Segmentation & Omniture
		if (ICMultiplayer.lastTournamentPlayerData != null)
		{
			// The tournament player data also refreshes the elo and PvP points properties at every
			// battle start.
			SetProperty(PPT_EloScore, ICMultiplayer.lastTournamentPlayerData.rankpoint);
		}

		if (ICMultiplayer.lastTournamentPlayerData != null)
		{
			SetProperty(PPT_PvpPoints, ICMultiplayer.lastTournamentPlayerData.fame);
		}

		// The start event is sent with the live dictionary, which TrackBattleComplete later reads
		// as backDict.
		TrackEvent(EventBattleStart, mBattleTrackInfo);
	}


	public void SetWinForBattleDataTrack(bool _win)
	{
		if (mBattleTrackInfo == null){return;}

		// Does nothing without battle info. It writes "Win"/"Lose" with a capital letter, unlike
		// the lowercase values TrackBattleComplete writes.
		mBattleTrackInfo["outcome"] = (_win) ? "Win" : "Lose";
	}

	#endregion

	#region GachaTracking
	public const string EventGacha = "gacha_open";

	/// <summary>
	/// Sends one gacha_open event per call; open_context is "reward" when tokens were used and
	/// "currency" otherwise.
	/// </summary>
	public void TrackGacha(GachaEventStatus _gacha, RewardEntry _reward, int _pack_count, bool _useToken, string _transactionId)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["gacha_id"] = _gacha.Event.ID;
		Dict[ParamTransId] = _transactionId;

		// token packs must be 1
		if (_useToken)
		{
			Dict["open_context"] = "reward";
		}
		else
		{	// reward_packs must be null since its not 1
			Dict["open_context"] = "currency";
		}

		Dict["pack_size"] = _pack_count;
		Dict[ParamTransItemId] = _reward.ItemRewarded.GetItemID();
		Dict[ParamTransItemName] = _reward.ItemRewarded.GetItemName();
		Dict["item_quantity"] = _reward.Amount;

		// Rarity is sent only when it is positive; other items send an explicit null.
		if (_reward.ItemRewarded.Rarity > 0)
		{
			Dict["item_rarity"] = _reward.ItemRewarded.Rarity;
		}
		else
		{
			// Analytics recognizes null as a valid value, so this is better than passing -1 or 0 for non-rarity items.
			// Originally, the plan was to pass back the WForm for superstars, but while this would include rarity
			// info mixed in with the other values, it would mean grouping all superstars into a single object, which wouldn't be ideal.
			Dict["item_rarity"] = null;
		}

		TrackEvent(EventGacha, Dict);
	}
	#endregion

	#region Ability Levelup Track
	/// <summary>
	/// SetParametersForAbilitySkillUpDataTrack fills this before the upgrade, and
	/// TrackUpgradeCharacterAbility completes it afterwards, so the second call depends on the
	/// first.
	/// </summary>
	private Dictionary<string,object> mAbilityLevelupInfo;
	public const string EventUpgradeCharacterAbility = "upgrade_character_ability";
	public static string lastAbilityUpgradeTransaction;

	public void SetParametersForAbilitySkillUpDataTrack(WrestlerItem _w, AbilityItem _ability)
	{
		mAbilityLevelupInfo = new Dictionary<string, object>();

		mAbilityLevelupInfo["character_id"] = _w.Form.ID;
		mAbilityLevelupInfo["character_name"] = _w.Form.Name;
		mAbilityLevelupInfo["character_base_rarity"] = _w.Form.Rarity;
		mAbilityLevelupInfo["character_level"] = _w.Level;
		mAbilityLevelupInfo["ability_id"] = _ability.Form.ID;
		mAbilityLevelupInfo["ability_level_start"] = _ability.AbilityLevel;

		// is_equipped is true when any ability in the character's set has the same form ID.
		bool bEquiped = false;
		foreach(var item in _w.AbilitySet)
		{
			if (item.Form.ID == _ability.Form.ID)
			{
				bEquiped = true;
			}
		}

		mAbilityLevelupInfo["is_equipped"] = bEquiped;
	}

	public void TrackUpgradeCharacterAbility(AbilityItem _ability)
	{
		// Reading the same AbilityItem after the upgrade gives the end level, which pairs with the
		// start level captured earlier.
		mAbilityLevelupInfo["ability_level_end"] = _ability.AbilityLevel;

		// Uses up the static transaction ID, so it is attached to one upgrade event only.
		mAbilityLevelupInfo[ParamTransId] = lastAbilityUpgradeTransaction;
		lastAbilityUpgradeTransaction = null;
		TrackEvent(EventUpgradeCharacterAbility, mAbilityLevelupInfo);

		mAbilityLevelupInfo = null;

		// LeanPlum code
		TrackLeanPlumTotalTalent(true);
	}
	#endregion

	#region Upgradable Entity Tracking
	/// <summary>
	/// Reused across calls. PresetUpgradableEntityPrams clears it and sets the weapon's identity,
	/// and the Upgrade, Equip and Drop trackers reuse that identity, so a preset must come first.
	/// </summary>
	private Dictionary<string, object> mEntityUpgrade = new Dictionary<string, object>();

	public const string UPGRADABLE_ENTITY_ACTIVATE = "Activate";
	public const string UPGRADABLE_ENTITY_UPGRADE = "Level Up";
	public const string UPGRADABLE_ENTITY_EQUIP = "Equip";
	public const string UPGRADABLE_ENTITY_DROP = "Drop";
	public const string EventUpgradeUpgradableEntity = "upgradable_entity";
	public static string lastUpgradableEntityUpgradeTransaction;

	public void TrackUpgradeUpgradableEntity_Activate(WeaponItem _weapon)
	{
		PresetUpgradableEntityPrams(_weapon);
		TrackUpgradeUpgradableEntity(UPGRADABLE_ENTITY_ACTIVATE);
	}

	public void TrackUpgradeUpgradableEntity_Upgrade()
	{
		TrackUpgradeUpgradableEntity(UPGRADABLE_ENTITY_UPGRADE);
	}

	public void TrackUpgradeUpgradableEntity_Equip()
	{
		TrackUpgradeUpgradableEntity(UPGRADABLE_ENTITY_EQUIP);
	}

	public void TrackUpgradeUpgradableEntity_Drop()
	{
		TrackUpgradeUpgradableEntity(UPGRADABLE_ENTITY_DROP);
	}

	public void PresetUpgradableEntityPrams(WeaponItem _weapon)
	{
		// Clearing drops the previous weapon's fields, including its transaction and character
		// keys.
		mEntityUpgrade.Clear();

		mEntityUpgrade["entity_id"] = _weapon.UniqueID;
		mEntityUpgrade["entity_variant_number"] = _weapon.VariantNo.ToString();
		mEntityUpgrade["entity_class"] = _weapon.Weapon.Color.ToString();
		mEntityUpgrade["entity_rarity"] = _weapon.Weapon.Rarity;
	}

	/// <summary>
	/// Looks the weapon up again by unique ID among the player's current weapons and sends nothing
	/// if it is no longer there. The event values come from that live item, not from the preset.
	/// </summary>
	private void TrackUpgradeUpgradableEntity(string _action)
	{
		WeaponItem weapon = null;

		WPResourceData data = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;

		string unique_id;
		if (mEntityUpgrade.ContainsKey("entity_id"))
		{
			unique_id = (string)mEntityUpgrade["entity_id"];
			if (data.Weapons.ContainsKey(unique_id))
			{
				weapon = data.Weapons[unique_id];
			}
		}

		if(weapon == null){return;}

		mEntityUpgrade[ParamTransId] = lastUpgradableEntityUpgradeTransaction;

		mEntityUpgrade["type"] = _action;

		mEntityUpgrade["entity_name"] = weapon.Weapon.ID;
		mEntityUpgrade["entity_level"] = weapon.Level;
		mEntityUpgrade["entity_xp"] = weapon.Xp;
		// entity_count and entity_storage give the weapon inventory size and its capacity at the
		// time of the event.
		mEntityUpgrade["entity_count"] = data.Weapons.Count;
		mEntityUpgrade["entity_storage"] = data.WeaponInventorySpace;

		// Set to null first so that an unequipped weapon still sends the key; it is replaced by
		// the owner's form ID when a wrestler holds the weapon.
		mEntityUpgrade["character_id"] = null;
		WrestlerItem wrestler = data.GetWrestlerWithWeapon(weapon);
		if (wrestler != null)
		{
			mEntityUpgrade["character_id"] = wrestler.Form.ID;
		}

		TrackEvent(EventUpgradeUpgradableEntity, mEntityUpgrade);

		// Cleared after sending, so the ID belongs to this one event.
		lastUpgradableEntityUpgradeTransaction = null;

		// LeanPlum Code
		TrackLeanPlumTotalTalent(true);
	}

	#endregion

	#region Character Progression Tracking
	/// <summary>
	/// Soft currency spent on the pending upgrade, sent as a negative number. Only
	/// SetCharacterUpgradeCost changes it, so the value carries over to later progression events
	/// until it is set again.
	/// </summary>
	private int mCharacterUpgradeCost = 0;
	/// <summary>
	/// Stats captured by TakeCharacterStatsSnapshot before a change. TrackCharacterProgression
	/// compares them with the current stats and then clears them.
	/// </summary>
	private int[] mJaegerPrevStats;

	public const string CHARACTER_PROGRESSION = "character_progression";
	public const string CHARACTER_PROGRESSION_LEVEL = "Level Up Character";
	public const string CHARACTER_PROGRESSION_GEAR = "Equip Character Gear";
	public const string CHARACTER_PROGRESSION_GEAR_LEVEL = "Level Up Character Gear";
	public const string CHARACTER_PROGRESSION_ACTIVATE = "Activate Character";
	public const string CHARACTER_PROGRESSION_PROMOTE = "Promote Character";
	public const string CharacterProgressionType = "progression_type";
	public const string EventCharacterProgression = "character_progression";

	public void TakeCharacterStatsSnapshot(WrestlerItem _w)
	{
		mJaegerPrevStats = GetPlayerStats(_w);
	}

	public void SetCharacterUpgradeCost(int _cost)
	{
		mCharacterUpgradeCost = _cost;
	}

	/// <summary>
	/// Returns null when the dictionary has no non-empty "ID" entry; otherwise returns whatever the
	/// resources data gives for that wrestler ID.
	/// </summary>
	public WrestlerItem GetCharacterDataByDict(Dictionary<string, object> wrestler_data)
	{
		string ID = string.Empty;
		WrestlerItem item = null;

		if (wrestler_data.ContainsKey("ID"))
		{
			ID = TFUtils.LoadString(wrestler_data, "ID", string.Empty);
		}

		if (!string.IsNullOrEmpty(ID))
		{
			item = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(ID);
		}
		return item;
	}

	public int[] GetPlayerStats(WrestlerItem _w)
	{
		// Reads seven stats by index cast to WrestlerStat; a null wrestler gives all zeros.
		int[] stats = new int[7];
		if (_w != null)
		{
			for (int i = 0; i < stats.Length; i++)
			{
				stats[i] = _w.GetStat((WrestlerStat)i);
			}
		}
		return stats;
	}

	/// <summary>
	/// Each of these wrappers sets only the progression type, base rarity and transaction ID;
	/// TrackCharacterProgression adds the shared fields.
	/// </summary>
	public void TrackCharacterLevelup(WrestlerItem _w, string _tid)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[CharacterProgressionType] = CHARACTER_PROGRESSION_LEVEL;
		Dict["character_base_rarity"] = _w.Form.Rarity;
		Dict[ParamTransId] = _tid;

		TrackCharacterProgression(_w, Dict);
	}

	public void TrackCharacterGearEquip(WrestlerItem _w, string _tid)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[CharacterProgressionType] = CHARACTER_PROGRESSION_GEAR;
		Dict["character_base_rarity"] = _w.Form.Rarity;
		Dict[ParamTransId] = _tid;

		TrackCharacterProgression(_w, Dict);
	}

	public void TrackCharacterGearLevelUpgrade(WrestlerItem _w, string _tid)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[CharacterProgressionType] = CHARACTER_PROGRESSION_GEAR_LEVEL;
		Dict["character_base_rarity"] = _w.Form.Rarity;
		Dict[ParamTransId] = _tid;

		TrackCharacterProgression(_w, Dict);
	}

	public void TrackCharacterActivate(WrestlerItem _w, string _tid)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[CharacterProgressionType] = CHARACTER_PROGRESSION_ACTIVATE;
		Dict["character_base_rarity"] = _w.Form.Rarity;
		Dict[ParamTransId] = _tid;

		TrackCharacterProgression(_w, Dict);
	}

	public void TrackCharacterPromote(WrestlerItem _w, string _tid)
	{	// promote reports rarity - 1.
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[CharacterProgressionType] = CHARACTER_PROGRESSION_PROMOTE;
		// Example: a wrestler now at rarity 4 is reported with base rarity 3.
		Dict["character_base_rarity"] = _w.Form.Rarity - 1;
		Dict[ParamTransId] = _tid;

		TrackCharacterProgression(_w, Dict);
	}

	private void TrackCharacterProgression(WrestlerItem _w, Dictionary<string, object> Dict)
	{
		int[] Stats = GetPlayerStats(_w);

		// Without a snapshot, before and after are both the current stats, so the event shows no
		// change.
		if (mJaegerPrevStats == null) { mJaegerPrevStats = GetPlayerStats(_w); }

		Dict["character_id"] = _w.Form.ID;
		Dict["character_name"] = _w.Form.Name;
		Dict["character_rarity"] = _w.Form.Rarity;
		Dict["character_level"] = _w.Level;

		Dict["soft_currency"] = -mCharacterUpgradeCost;
		// Stat index to colour key: 0 health, 1 black, 2 red, 3 blue, 4 green, 5 yellow, 6 purple.
		Dict["purple_before"] = mJaegerPrevStats[6];
		Dict["purple_after"] = Stats[6];
		Dict["yellow_before"] = mJaegerPrevStats[5];
		Dict["yellow_after"] = Stats[5];
		Dict["red_before"] = mJaegerPrevStats[2];
		Dict["red_after"] = Stats[2];
		Dict["blue_before"] = mJaegerPrevStats[3];
		Dict["blue_after"] = Stats[3];
		Dict["green_before"] = mJaegerPrevStats[4];
		Dict["green_after"] = Stats[4];
		Dict["black_before"] = mJaegerPrevStats[1];
		Dict["black_after"] = Stats[1];
		Dict["health_before"] = mJaegerPrevStats[0];
		Dict["health_after"] = Stats[0];
		// collection_size and collection_max are both set to the current owned count.
		Dict["collection_size"] = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count;
		Dict["collection_max"] = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count;

		TrackEvent(EventCharacterProgression, Dict);

		// The talent totals are pushed without their own refresh request. The roster list and the
		// highest rarity key do request one, and the debounce in UpdateSegmentationVariables folds
		// these requests into one update.
		TrackLeanPlumTotalTalent(false);
		TrackLeanPlumCharacterCount(true);

		// Cleared, so the next progression needs a new snapshot or falls back to showing no
		// change.
		mJaegerPrevStats = null;
	}
	#endregion

	#region Player Leveup Tracking
	public const string EventPlayerLevelUp = "level_up_player";
	public const string ParamTimeBetweenLevelUp = "timebetweenlevelup";
	public const string ParamPreviousLevel = "previous_level";

	public void TrackPlayerLevelup(int _level, double _time_since_lastlevelup)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict[ParamTimeBetweenLevelUp] = _time_since_lastlevelup;
		// previous_level is taken to be one below the new level: 12 gives 11.
		Dict[ParamPreviousLevel] = _level-1;
		Dict[ParamLevel] = _level;
		TrackEvent(EventPlayerLevelUp, Dict);
	}

	#endregion

	#region Trainer Tracking
	public const string EventTrainer = "trainer";

	public void TrackTrainer(WrestlerItem _w_trainee, WrestlerItem _w_trainer, bool _set_trainer)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();

		// The trainee's trainer count is reported as it will be after the change: the current
		// count plus 1 on assign, minus 1 on remove.
		int nTrainerCountAdj = 0;
		if (_set_trainer)
		{
			nTrainerCountAdj = 1;
			Dict["type"] = "assign";
		}
		else
		{
			nTrainerCountAdj = -1;
			Dict["type"] = "remove";
		}

		//if we have all our data
		if (_w_trainee != null && _w_trainer != null)
		{
			// Without both wrestlers, only the type is sent.
			Dict["ss_id_assign"] = _w_trainer.Form.ID;
			Dict["ss_name_assign"] = _w_trainer.Form.Name;
			Dict["ss_level_assign"] = _w_trainer.Level;
			Dict["ss_talent_score_assign"] = _w_trainer.Talent;

			Dict["ss_id_receive"] = _w_trainee.Form.ID;
			Dict["ss_name_receive"] = _w_trainee.Form.Name;
			Dict["ss_level_receive"] = _w_trainee.Level;
			Dict["ss_talent_score_received"] = _w_trainee.Talent;
			Dict["ss_trainers_received"] = _w_trainee.GetTrainerCount() + nTrainerCountAdj;

			//We can get the buff from the Trainer LTOW item to create the other buff events
			List<BuffData> buffs = DataManagerCore<TrainerDataManager, TrainerData>.Instance.GetActiveBuffAsTrainer(_w_trainer, true);
			// The buffs are the ones the trainer grants, filtered to the user trainer type.
			buffs = DataManagerCore<TrainerDataManager, TrainerData>.Instance.GetFilteredBuff(buffs, TrainerData.TrainerType.User);

			string buffTypeStr = string.Empty;
			string buffModStr = string.Empty;
			string buffValStr = string.Empty;
			int nBuffCount = 1;

			bool bFirst = true;
			// The type and modifier strings accumulate, so buff_type_N holds the comma list of the
			// first N types. Example: buffs of types A then B give buff_type_1 "A" and buff_type_2
			// "A,B".
			foreach (var buff in buffs)
			{
				if (!bFirst)
				{
					buffTypeStr += ",";
					buffModStr += ",";
					buffValStr += ",";
				}
				bFirst = false;

				buffTypeStr += buff.Type.ToString();
				buffModStr += buff.Effect.ToString();
				buffValStr += buff.Value2.ToString();

				string key = string.Empty;

				if (buff.ParamType == BuffData.BuffParamType.Absolute)
				{
					//Buff value is Absolute
					key = "buff_value_absolute_" + nBuffCount.ToString();
					Dict[key] = buff.Value;
				}
				else if (buff.ParamType == BuffData.BuffParamType.Percent)
				{
					//Buff value is a percentage of modified
					key = "buff_value_percentage_" + nBuffCount.ToString();
					// Percent buffs are scaled by 100 and floored, so 0.155 becomes 15; absolute
					// buffs are sent unchanged.
					Dict[key] = Mathf.FloorToInt(buff.Value * 100);
				}

				key = "buff_id_" + nBuffCount.ToString();
				Dict[key] = buff.BuffID;

				key = "buff_type_" + nBuffCount.ToString();
				Dict[key] = buffTypeStr;

				key = "buff_modifier_" + nBuffCount.ToString();
				Dict[key] = buffModStr;

				nBuffCount++;
			}
		}

		TrackEvent(EventTrainer, Dict);
	}
	#endregion

	#region Game Transactions Tracking
	public const string EventGameTransaction = "sys.transaction";
	public const string ParamTransType = "trans_type";
	public const string ParamTransDesc = "trans_desc";
	public const string ParamTransItemId = "item_id";
	public const string ParamTransItemName = "item_name";
	public const string ParamTransTime = "time";
	public const string ParamTransQuantity = "quantity";
	public const string ParamTransItemBalance = "item_balance";
	public const string ParamTransId = "transaction_id";
	public const string ParamTransTickets = "tickets";
	public const string ParamTransContext = "context";
	public const string ParamHCChange = "hard_currency_change";
	public const string ParamSCChange = "soft_currency_change";
	public const string ParamSubTypeID = "subtype_id";

	/// <summary>
	/// Sends a game transaction only for currencies the currency data manager knows, but updates
	/// the balance properties for the listed IDs either way.
	/// </summary>
	public void TrackCurrencyTransaction(string _currency_id, int _amount_change, int _total_amount, WPAnalyticsTransaction transaction)
	{
		CurrencyData currency_data = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(_currency_id);

		if (currency_data != null)
		{
			TrackGameTransaction(
				currency_data.ID,
				currency_data.CurrencyNameUnlocalized,
				_amount_change,
				_total_amount,
				null,
				transaction);
		}

		// KS5: Update segmentation variables
		if (_currency_id != null)
		{
			// Known currency IDs refresh their balance property with the new total. Soft and hard
			// currency also set a segmentation attribute, and each of those schedules a content
			// refresh.
			switch (_currency_id)
			{
			case "SoftCurrency": // TWMPT-223: KS - Soft Currency
				SetProperty(PPT_SC, _total_amount);
				SetUserAttributeForLeanplum(LP_SC, _total_amount);
				break;
			case "HardCurrency": // TWMPT-223: KS - Hard Currency
				SetProperty(PPT_HC, _total_amount);
				SetUserAttributeForLeanplum(LP_HC, _total_amount);
				break;
			case "PVPCurrency": // TWMPT-223: KS - PVP Currency requestion
				SetProperty(PPT_PvpPoints, _total_amount);
				break;
			case "PremiumGachaToken": // TWMPT-223: KS - Premium Gacha Token requestion
				SetProperty(PPT_GachaPremium, _total_amount);
				break;
			case "PVPGachaToken": // TWMPT-223: KS - PVP Gacha Token requestion
				SetProperty(PPT_GachaPVP, _total_amount);
				break;
			case "QuestGachaToken": // TWMPT-223: KS - Quest Gacha Token requestion
				SetProperty(PPT_GachaQuest, _total_amount);
				break;
			case "SkinShardToken": // TWMPT-223: KS - Skin Shard Token
				SetProperty(PPT_SkinToken, _total_amount);
				break;
			}
		}
	}

	/// <summary>
	/// Sends one sys.transaction event named after the transaction's type and description, with
	/// EventGameTransaction as the key override. Example: type "rewards" with description
	/// "tutorial" gives "sys.transaction.rewards.tutorial".
	/// </summary>
	public void TrackGameTransaction(string _item_id, string _item_name, double _quantity, double _balance, Dictionary<string, object> _extra, WPAnalyticsTransaction transaction)
	{

		// A missing transaction is replaced with a default one rather than skipping the event.
		if (transaction == null)
			transaction = new WPAnalyticsTransaction();

		// A transaction flagged to ignore game transactions sends nothing.
		if (transaction == null || transaction.ignoreGameTransactions)
			return;

		// in case it's still not provided, warning has been thrown in debug mode
		transaction.ValidateTypeAndDescription();

		Dictionary<string, object> backDict = new Dictionary<string, object>();
		backDict[ParamTransType] = transaction.mTransactionType;
		backDict[ParamTransDesc] = transaction.mTransactionDescription;

		//Track Item attribs
		backDict[ParamTransItemId] = _item_id;
		backDict[ParamTransItemName] = LORNETIALocalization.Get(_item_name);

		//Track Durations
		double dur = (UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc)- transaction.mTransactionStartTime);
		// Seconds between the transaction's start timestamp and now, sent as a double.
		backDict[ParamTransTime] = dur;

		//Track Quantity
		backDict["quantity"] = _quantity;
		backDict[ParamTransItemBalance] = _balance;

		//optional things
		backDict[ParamTransId] = transaction.mTransactionID;

		backDict["tickets"] = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.FightCardGenericCurrency;

		// this is opted to none-null to satisfy KS requirement
		backDict[ParamSCChange] = 0;	// reset
		// Both currency-change keys are always present with 0, and the matching one takes the
		// quantity below when the item is soft or hard currency.
		backDict[ParamHCChange] = 0;	// reset

		if (!string.IsNullOrEmpty(transaction.mTransactionSubType))
		{
			backDict[ParamSubTypeID] = transaction.mTransactionSubType;
		}

		if (_item_id != null)
		{
			switch (_item_id)
			{
				case "SoftCurrency": backDict[ParamSCChange] = _quantity; break;
				case "HardCurrency": backDict[ParamHCChange] = _quantity; break;
			}
		}

		// Before FTUE completes, the context is forced to "tutorial", and any "context" key is
		// removed from the transaction's extra info and from _extra. This changes the caller's
		// dictionaries.
		if (!Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			backDict[ParamTransContext] = "tutorial";

			// non-transparency data is not allow, overwrite it.
			if (transaction._extra_info != null && transaction._extra_info.ContainsKey("context"))
			{
				transaction._extra_info.Remove("context");
			}

			if (_extra != null && _extra.ContainsKey("context"))
			{
				_extra.Remove("context");
			}
		}

		string game_id = "sys.transaction." + transaction.mTransactionType + "." + transaction.mTransactionDescription;

		TrackEvent(game_id, backDict, EventGameTransaction);
	}

	public void TrackWrestlerRecruitGameTransaction(string _item_id, string _item_name, double _quantity, WPAnalyticsTransaction transaction, Dictionary<string, object> _extra = null)
	{
		// Defaults to a progression/Superstar Recruit transaction; the balance is always sent as
		// 1.
		if (transaction == null)
			transaction = new WPAnalyticsTransaction("progression", "Superstar Recruit");

		TrackGameTransaction(_item_id, _item_name, _quantity, 1, _extra, transaction);
	}

	public void TrackStartingQuantities() // for initial quantities after the player is created.
	{
		// One shared rewards/tutorial transaction covers every starting currency, so all these
		// events carry the same transaction ID and start time.
		WPAnalyticsTransaction transaction = new WPAnalyticsTransaction("rewards", "tutorial");

		foreach (var curInventoryItem in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.CurrencyInventory)
		{
			string currency_id = curInventoryItem.Key;
			int amount = curInventoryItem.Value;
			if (amount > 0)
			{
				// Only positive balances are reported, with the change equal to the total, as if
				// each was granted from zero.
				TrackCurrencyTransaction(currency_id, amount, amount, transaction);
			}
		}
	}
	#endregion

	#region Error Notifications
	public const string EventErrorNotification = "game_crash";

	public void TrackErrorNotification(string _err_type, string _err_no_str, string _err_header, string _err_message)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();

		// Any exception while gathering scene or menu data drops the event silently, so this call
		// never throws to its caller.
		try
		{
			backDict["type"] = _err_type;
			backDict["error_header"] = _err_header;
			backDict["error_message"] = _err_message;
			backDict["error_number"] = _err_no_str;

			var Scene = LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene();
			backDict["scene"] = Scene.ToString();

			// The menu name is added only while in the front end.
			if (LORNETIASingleton<SceneFlowManager>.Instance.InFrontEnd())
			{
				backDict["menu"] = Singleton<BottomMenuController>.Instance.GetCurrentMenu();
			}

			TrackEvent(EventErrorNotification, backDict);
		}
		catch
		{
		}
	}
	#endregion

	#region Laod Time Track
	/// <summary>
	/// Makes the END startup report happen at most once per instance.
	/// </summary>
	private bool isLoadEndSent = false;
	/// <summary>
	/// Static, so shared by all instances. stopwatch1 is the time of the previous report and
	/// stopwatch2 the time of the first, both read from Time.realtimeSinceStartup.
	/// </summary>
	private static float? stopwatch1 = null, stopwatch2 = null;
	/// <summary>
	/// Unix seconds when the START phase was reported; TrackFteFlow measures the initial load time
	/// from it.
	/// </summary>
	private uint InitialLoad_Start;

	public void OnSceneFullyLoaded()
	{
		// Only the front end and battle scenes count as fully loaded here; other scenes return
		// without reporting.
		if(!LORNETIASingleton<SceneFlowManager>.Instance.InFrontEnd() &&	// ignore FTUE
				!LORNETIASingleton<SceneFlowManager>.Instance.InBattleScene())
		{
			return;
		}

		if (!isLoadEndSent)
		{
			WPAnalyticsManager.Instance.ReportStartupTime("END");
			// New players also get a scene-specific label: LOAD_END_ followed by the uppercased
			// scene name.
			if (Singleton<SessionManager>.Instance.theSession.ThePlayer.isNew)
			{   //#8721: FTUE time tracking
				var Scene = LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene();
				WPAnalyticsManager.Instance.ReportStartupTime("LOAD_END_" + Scene.ToString().ToUpper(), true);
			}

			isLoadEndSent = true;
		}
	}

	public void ReportStartupTime(string label, bool _sendInternally = false)
	{
		float now = Time.realtimeSinceStartup;

		// The first call records a START phase of zero length before its own label, so every run's
		// timeline begins with START.
		if (stopwatch1 == null)
		{
			stopwatch1 = now;
		}
		if (stopwatch2 == null)
		{
			stopwatch2 = now;
			TrackStartupTiming("START", 0, 0);
		}

		// dt1 is the time since the previous report and dt2 the time since the first. Example: a
		// first call at 2.0 s sends START 0/0 and its label 0/0; a call at 5.5 s sends 3.5/3.5;
		// one at 7.0 s sends 1.5/5.0.
		float dt1 = now - stopwatch1.Value;
		float dt2 = now - stopwatch2.Value;

		TrackStartupTiming(label, dt1, dt2);

		stopwatch1 = now;
	}

	public const string EventStartupTiming = "startup_timing";

	public void TrackStartupTiming(string _phase_completed, float _phase_time, float _total_time)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["phase_completed"] = _phase_completed;
		Dict["phase_time"] = _phase_time;
		Dict["total_time"] = _total_time;

		TrackEvent(EventStartupTiming, Dict);

		// The START phase also stamps InitialLoad_Start for TrackFteFlow.
		if(_phase_completed == "START")
		{
			InitialLoad_Start = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc);
		}
	}



	public const string EventStartupBPProcessing = "bp_processing";

	public void TrackStartupBPProcessing(string sDetails, long nMemUsed)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["details"] = sDetails;
		Dict["mem_used"] = nMemUsed;

		TrackEvent(EventStartupBPProcessing, Dict);
	}
	#endregion

	#region FrameTimeTracking

	public const string EventFramerate = "framerate";

	public void TrackFramerate(string _scene, float _fps_average, float _fps_low, float _fps_high, int _fps_samples, float _fps_stddev)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["scene"] = _scene;
		Dict["fps_average"] = _fps_average;
		Dict["fps_low"] = _fps_low;
		Dict["fps_high"] = _fps_high;
		Dict["fps_samples"] = _fps_samples;
		Dict["fps_stddev"] = _fps_stddev;

		TrackEvent(EventFramerate, Dict);

		// update for battle stats
		mBattleMinFPS = Mathf.Min(mBattleMinFPS, _fps_low);
		// Every framerate report, in any scene, also feeds the battle minimum and average until
		// SetBattleStartTimeForBattleDataTrack resets them.
		mBattleAvgFPSTotal += _fps_average;
		mBattleAvgFPSCount += 1;
	}

	#endregion

	#region Chat Tracking
	public const string EventChat = "sys.chat";

	/// <summary>
	/// Defaults to the player's multiplayer name, and returns 1 when no alliance member data is
	/// found for the name.
	/// </summary>
	public int GetRankInAlliance(string _name=null)
	{
		string pid = _name;
		if (string.IsNullOrEmpty(pid))
		{
			pid = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.MultiplayerPlayerName;
		}

		AllianceUserData pAudata = Singleton<AllianceManager>.Instance.GetAllianceUserData(pid);
		if (pAudata != null)
		{
			return pAudata.Rank;
		}

		return 1;
	}

	public void TrackChat(string _recipient, string _mes)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["recipient_id"] = _recipient;
		// Both the full message and its length are sent; the recipient ID is reused as the room ID
		// and room name.
		Dict["message_length"] = _mes.Length;

		Dict["message"] = _mes;
		Dict["room_id"] = _recipient;
		Dict["room_name"] = _recipient;

		TrackEvent(EventChat, Dict);
	}

	public void TrackChatReportEvent(string _reported, string _reporter, long _timestamp, string _message)
	{
		Dictionary<string, object> Dict = new Dictionary<string, object>();
		Dict["reported_id"] = _reported;
		Dict["reporter_id"] = _reporter;
		Dict["message_length"] = _message.Length;

		Dict["message"] = _message;
		Dict["timestamp"] = _timestamp;

		// Reports use the same sys.chat event name as messages and are told apart by their keys.
		TrackEvent(EventChat, Dict);
	}
	#endregion

	#region Alliance Track
	public const string EventAlliance = "alliance";
	public const string ParamAllianceId = "id";
	public const string ParamAllianceLevel = "alliance_level";

	/// <summary>
	/// The sent name is looked up from wrestler data by ID and left empty when the ID is unknown.
	/// </summary>
	public void TrackAllianceHelpData(string _type, string _ss_id, string _ss_name)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict["ss_id"] = _ss_id;
		dict["ss_name"] = string.Empty;

		WrestlerData ASData = DataManagerCore<WrestlerDataManager, WrestlerData>.Instance.GetData(_ss_id);
		if (ASData != null)
		{
			dict["ss_name"] = ASData.Name;
		}

		TrackAllianceDataV2(_type, dict);
	}

	/// <summary>
	/// Unlike TrackAllianceHelpData, this sends the name as given.
	/// </summary>
	public void TrackAllianceHelpDataV2(string _type, string _ss_id, string _ss_name)
	{
		Dictionary<string, object> _extra = new Dictionary<string, object>();

		_extra["ss_id"] = _ss_id;
		_extra["ss_name"] = _ss_name;

		TrackAllianceDataV2(_type, _extra);
	}

	public void TrackAllianceAttributeDataV2(string _attribute_type)
	{
		Dictionary<string, object> _extra = new Dictionary<string, object>();

		_extra["attribute_type"] = _attribute_type;

		TrackAllianceDataV2("attribute", _extra);
	}

	public void TrackAllianceDataJoinedWar()
	{
		TrackAllianceDataV2("join_war");
	}

	/// <summary>
	/// Falls back to the player's alliance when none is given, and sends nothing without one. The
	/// extras are copied, so the caller's dictionary is not changed.
	/// </summary>
	public void TrackAllianceDataV2(string _type, Dictionary<string, object> _extra = null, AllianceData _adata = null)
	{
		AllianceData pAdata = _adata;
		if (pAdata == null)
		{
			pAdata = Singleton<AllianceManager>.Instance.PlayerAlliance;
		}

		if (pAdata == null) { return; }

		Dictionary<string, object> backDict = null;
		if (_extra != null)
		{
			backDict = new Dictionary<string, object>(_extra);
		}
		else
		{
			backDict = new Dictionary<string, object>();
		}

		// Calculate Rank and Role for Members tab
		AllianceUserData memberData = Singleton<AllianceManager>.Instance.GetAllianceUserData(Singleton<SessionManager>.Instance.PlayerID);
		FactionPermissionData permData = null;
		if (memberData != null)
		{
			permData = FactionPermissionsDataManager.GetMemberPermissions(memberData);
		}

		backDict["type"] = _type;
		// The generic id key is always 1.
		backDict[ParamAllianceId] = 1; // for generic analytics use.

		backDict[ParamAllianceLevel] = pAdata.Level;

		// TWLE-2303: Refine Analytic - Events
		PVPTournamentEntry currentTournamentEntry = ICMultiplayer.lastActiveTournamentEntry;
		if (currentTournamentEntry != null)
		{
			backDict["season_id"] = currentTournamentEntry.SeasonID;
			backDict["tournament_id"] = currentTournamentEntry.TournamentID;
		}

		// TWLE-2058: Analytics field updates for Main Screen
		// TWLE-2059: Analytics field updates for Public Alliances Screen
		backDict["boost_enabled"] = false;
		backDict["boost_id"] = string.Empty;
		backDict["members"] = pAdata.MemberCount;
		backDict["privacy"] = pAdata.RecruitmentStatus;
		backDict["power"] = (int)pAdata.Power;
		backDict["recruiting_message"] = pAdata.Description;
		backDict["attribute_type"] = null;

		TrackEvent(EventAlliance, backDict);

		// Players alliance field update
		if (_type == "Leave")
		{
			// A "Leave" type clears all five alliance properties. Any other type sets them from
			// the alliance, with rank and role set only when permission data was found.
			Instance.ClearProperty(PPT_AllianceMembers, typeof(int));
			Instance.ClearProperty(PPT_AllianceRank, typeof(int));
			Instance.ClearProperty(PPT_AllianceRole, typeof(string));
			Instance.ClearProperty(PPT_AllianceID, typeof(string));
			Instance.ClearProperty(PPT_AllianceName, typeof(string));
		}
		else
		{
			Instance.SetProperty(PPT_AllianceMembers, (int)backDict["members"]);

			if (permData != null)
			{
				Instance.SetProperty(PPT_AllianceRank, permData.FactionRank);
				Instance.SetProperty(PPT_AllianceRole, permData.ID);
			}

			Instance.SetProperty(PPT_AllianceID, pAdata.ID);
			Instance.SetProperty(PPT_AllianceName, pAdata.Name);
		}
	}


	#endregion

	#region ftue track
	public const string EventFteFlow = "funnel.ftue";
	public const string EventInitialLoadTime = "initial_load_time";
	public const string ParamDuration = "duration";
	public const string ParamFteComplete = "is_final";
	public const string ParamFteType = "tutorial_type";
	public const string ParamDescription = "description";
	public const string ParamFteStep = "step_number";
	public const string EventFteSkip = "tutorial_skip";
	public const string ParamTutorialSkipType = "tutorial_type";

	public void TrackFteFlow(int _index, string _name, bool _ftue_complete, string _block, int _blockIndex)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();
		// The event name includes the step: step 3 named "recruit" gives "funnel.ftue.3.recruit",
		// sent with EventFteFlow as the key override.
		string game_id = EventFteFlow + "." + _index.ToString() + "." + _name;

		// to fix the IOS bug for duration - dont cast it to double
		var dur = (int)Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetTimeSinceLastFTEComplete;
		// Whole seconds since the last FTE step, as stored in player data.
		backDict[ParamDuration] = dur;

		// A block index of 0 is reported as "tutorial"; other blocks are reported by name.
		backDict[ParamFteType] = (_blockIndex == 0) ? "tutorial" : _block;
		backDict[ParamDescription] = _name;
		backDict[ParamFteStep] = _index;
		backDict[ParamFteComplete] = _ftue_complete;

		TrackEvent(game_id, backDict, EventFteFlow);

		if (_index == 0)
		{
			// initial startup to FTUE first step (step 0)
			Dictionary<string, object> Dict = new Dictionary<string, object>();
			// Step 0 also reports the seconds since the START startup phase. If no START was
			// reported, InitialLoad_Start is 0 and the value is the raw Unix time.
			Dict[ParamDuration] = UnityExtensions.UnixTimestamp(TFUtils.ServerTimeUtc) - InitialLoad_Start;

			TrackEvent(EventInitialLoadTime, Dict);
		}

		// Resets the step timer, so the next step's duration is measured from now.
		Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.SetTimeForFTE();
	}

	public void TrackFteSkip(int _index, string _name)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();
		backDict[ParamTutorialSkipType] = "FTUE";
		backDict[ParamFteStep] = _index;
		backDict[ParamDescription] = _name;

		TrackEvent(EventFteSkip, backDict);
	}

	#endregion

	#region Proposal Tracking

	public const string EventOffer = "offer";
	/// <summary>
	/// Optional arguments are sent only when set: negative numbers and null or empty strings leave
	/// their keys out. costCurrency and its quantity are always sent.
	/// </summary>
	public void TrackProposal(string proposalID, ProposalLocationType location, string context, ProposalType proposalType, ProposalActionType action,
									string costCurrency, int costCurrencyQuantity,
									int order = -1,
									int timeInitial = -1, int timeRemaining = -1,
									string sku = null, string specialID = null, string transactionID = null,
									string header = null, string description = null,
									string benefitCurrency = null, int benefitCurrencyQuantity = -1,
									string featuredItem = null)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict["proposal_id"] = proposalID;

		dict["location"] = location.ToString();
		dict["type"] = proposalType.ToString();
		dict["action"] = action.ToString();

		dict["context"] = context;
		// The caller's order starts at zero and is sent starting at one, so 0 becomes position 1.
		if (order >= 0) { dict["position"] = order + 1; }

		if (timeInitial >= 0) { dict["time_initial"] = timeInitial; }
		if (timeRemaining >= 0) { dict["time_remaining"] = timeRemaining; }

		if (!string.IsNullOrEmpty(sku))
		{
			// The SKU is sent under both sku and iap_id.
			dict["sku"] = sku;
			dict["iap_id"] = sku;
		}

		if (!string.IsNullOrEmpty(specialID))
		{
			dict[ParamPaymentSpecialId] = specialID;
		}

		if (!string.IsNullOrEmpty(transactionID))
		{
			dict[ParamTransId] = transactionID;
		}

		if (!string.IsNullOrEmpty(header)) { dict["header"] = header; }
		if (!string.IsNullOrEmpty(description)) { dict[ParamDescription] = description; }

		dict["cost_currency"] = costCurrency;
		dict["cost_currency_quantity"] = costCurrencyQuantity;
		if (!string.IsNullOrEmpty(benefitCurrency)) { dict["benefit_currency"] = benefitCurrency; }
		if (benefitCurrencyQuantity >= 0) { dict["benefit_currency_quantity"] = benefitCurrencyQuantity; }

		if (!string.IsNullOrEmpty(featuredItem)) { dict["featured_item"] = featuredItem; }

		TrackEvent(EventOffer, dict);
	}

	public void TrackProposal_Offer(
		OffersData offersData,
		ProposalContext context,
		ProposalActionType action,
		int order,
		string taglineText,
		string bodyText,
		int timeInitial,
		int timeRemaining,
		string analyticsTransactionId=null)
	{
		if (offersData != null)
		{
			StoreData storeData = null;
			// Offers are tracked through their hard-currency store package; an offer whose package
			// is missing from the store data sends nothing.
			if (DataManagerCore<StoreDataManager, StoreData>.Instance.ContainsKey(offersData.HardCurrencyPackageID))
			{
				storeData = DataManagerCore<StoreDataManager, StoreData>.Instance.GetData(offersData.HardCurrencyPackageID);
			}

			if (storeData != null)
			{
				string costCurrency = storeData.CurrencyConvertFrom;
				int costCurrencyQuantity = storeData.GetCostCurrencyQuantity();
				string benefitCurrency = storeData.CurrencyConvertTo;
				int benefitCurrencyQuantity = storeData.GetBenefitCurrencyQuantity();

				string featuredItem = offersData.GetFeaturedItem();

				// The cost is negated so that spending shows as negative, turning 500 into -500.
				// The transaction ID is passed only when the action is complete.
				Instance.TrackProposal(
					offersData.ID,
					context==null ? ProposalLocationType.home : context.location,
					context==null ? "unknown" : context.context,
					ProposalType.offer,
					action,
					costCurrency,
					-costCurrencyQuantity,
					order,
					timeInitial,
					timeRemaining,
					storeData.ProductID,
					offersData.ID,
					action==ProposalActionType.complete ? analyticsTransactionId : null,
					taglineText,
					bodyText,
					benefitCurrency,
					benefitCurrencyQuantity,
					featuredItem);
			}
		}
	}

	/// <summary>
	/// Cash proposals carry no timers or special ID; the store product ID is sent as the SKU.
	/// </summary>
	public void TrackProposal_Cash(StoreData storeData, ProposalContext context, ProposalActionType action, int order, string taglineText=null, string bodyText=null, string featuredItem=null, string analyticsTransactionId=null)
	{
		if (storeData != null)
		{
			string costCurrency = storeData.CurrencyConvertFrom;
			int costCurrencyQuantity = storeData.GetCostCurrencyQuantity();
			string benefitCurrency = storeData.CurrencyConvertTo;
			int benefitCurrencyQuantity = storeData.GetBenefitCurrencyQuantity();

			Instance.TrackProposal(
				storeData.ID,
				context==null ? ProposalLocationType.home : context.location,
				context==null ? "unknown" : context.context,
				ProposalType.cash,
				action,
				costCurrency,
				-costCurrencyQuantity,
				order,
				-1,
				-1,
				storeData.ProductID,
				null,
				action==ProposalActionType.complete ? analyticsTransactionId : null,
				taglineText,
				bodyText,
				benefitCurrency,
				benefitCurrencyQuantity,
				featuredItem);
		}
	}

	public void TrackProposal_Gold(StoreData storeData, ProposalContext context, ProposalActionType action, int order, string taglineText=null, string bodyText=null, string featuredItem=null, string analyticsTransactionId=null)
	{
		if (storeData != null)
		{
			string costCurrency = storeData.CurrencyConvertFrom;
			int costCurrencyQuantity = storeData.GetCostCurrencyQuantity();
			string benefitCurrency = storeData.CurrencyConvertTo;
			int benefitCurrencyQuantity = storeData.GetBenefitCurrencyQuantity();

			// The proposal type follows the benefit currency's category: fight-card tokens give
			// fight_card, health packs give health, and anything else stays gold.
			ProposalType proposalType = ProposalType.gold;
			CurrencyData benefitCurrencyData = DataManagerCore<CurrencyDataManager, CurrencyData>.Instance.GetData(benefitCurrency);
			if (benefitCurrencyData != null)
			{
				if (benefitCurrencyData.CurrencyCategory == CurrencyCategoryEnum.FightCardToken)
				{
					proposalType = ProposalType.fight_card;
				}
				else if (benefitCurrencyData.CurrencyCategory == CurrencyCategoryEnum.HealthPack)
				{
					proposalType = ProposalType.health;
				}
			}

			// Gold proposals send no SKU.
			Instance.TrackProposal(
				storeData.ID,
				context==null ? ProposalLocationType.home : context.location,
				context==null ? "unknown" : context.context,
				proposalType,
				action,
				costCurrency,
				-costCurrencyQuantity,
				order,
				-1,
				-1,
				null,
				null,
				action==ProposalActionType.complete ? analyticsTransactionId : null,
				taglineText,
				bodyText,
				benefitCurrency,
				benefitCurrencyQuantity,
				featuredItem);
		}
	}

	#endregion

	#region RBEProgress Tracking
	public const string EventRBE = "rbe";

	/// <summary>
	/// Sends one rbe event for each point method that changed since the last snapshot held by the
	/// RBE manager, then stores the current state as the new snapshot.
	/// </summary>
	public void TrackRBEProgress(RBEUser _rbe)
	{
		if (_rbe == null)
		{
			return;
		}

		if (_rbe.Event.PointMethodGroup == null)
		{
			return;
		}

		RBEEventData rbe = _rbe.Event;

		// get current
		List<RBEPointMethodEntry> all = _rbe.GetAllMethodList();

		// get reported
		RBEUser reported_rbe = Singleton<RBEManager>.Instance.GetReportedRBEProgression(rbe.ID);
		// No snapshot means nothing has been reported for this event yet.
		List<RBEPointMethodEntry> reported = reported_rbe == null ? null : reported_rbe.GetAllMethodList();

		bool will_report = false;

		// detect change - start event
		foreach (RBEPointMethodEntry pm in all)
		{
			int pp = _rbe.GetProgressPoints(pm, false);
			int cc = _rbe.GetCompletionCount(pm);

			// Methods with no completions and no points are never reported.
			if (cc == 0 && pp == 0)
			{	// skip - not tracking when no progress
				continue;
			}

			bool tracking = false;
			string progress = "objective_progress";

			// detect start
			if (reported_rbe == null)
			{
				// With no snapshot, every method with progress is reported as "start".
				tracking = true;
				progress = "start";
			}
			else
			{
				RBEPointMethodEntry rpm = reported.Find(m => (m.PointMethodID == pm.PointMethodID));
				// A rise in completion count takes priority over a rise in points. Example: a
				// snapshot of 1 completion and 40 points against a current 2 and 10 gives
				// objective_complete. Methods missing from the snapshot are not reported.
				if (rpm != null)
				{
					int rpp = reported_rbe.GetProgressPoints(rpm, false);
					int rcc = reported_rbe.GetCompletionCount(rpm);

					// detect changes
					if (cc > rcc)
					{
						tracking = true;
						progress = "objective_complete";
					}
					else if (pp > rpp)
					{
						tracking = true;
						progress = "objective_progress";
					}
				}
			}

			if (!tracking)
			{	// nothing to track
				continue;
			}

			will_report = true;

			Dictionary<string, object> dict = new Dictionary<string, object>();

			// The score goes under player_points for individual events and faction_points for
			// faction events; other types send only rbe_type "Unknown".
			switch (rbe.EventType)
			{
				case RBEEventType.Individual:
					dict["rbe_type"] = "individual";
					dict["player_points"] = _rbe.Score;
					break;
				case RBEEventType.Faction:
					dict["rbe_type"] = "faction";
					dict["faction_points"] = _rbe.Score;
					break;
				default:
					dict["rbe_type"] = "Unknown";
					break;
			}

			dict["segment_id"] = _rbe.Segment;
			dict["start_time"] = rbe.StartTime;
			dict["end_time"] = rbe.EndTime;

			dict["objective_type"] = pm.MethodType.ToString();
			dict["objective_goal"] = pm.Data.PointTypeDescription;
			dict["objectives_completed"] = cc;
			dict["objective_points"] = pp;
			dict["rbe_event_id"] = rbe.ID;

			TrackEvent(EventRBE, dict);
		}

		// cache
		if (will_report)
		{
			// The snapshot is refreshed only when something was sent, so a call with no changes
			// leaves it as it is.
			Singleton<RBEManager>.Instance.UpdateReportedRBEProgression(_rbe);
		}
	}
	#endregion

	#region Mission
	public const string EventMission = "mission";

	public const string GameAchievementClaimCount = "Adjust_AchievementClaimCount";

	public static string lastMissionTransaction;

	public void TrackMissionProgress(MissionTileCell _cell, string _action)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();

		// The dictionary is created before this check; a null cell sends nothing.
		if (_cell == null)
		{
			return;
		}

		// Only these four actions are recorded; any other string leaves the action key out.
		switch (_action)
		{
			case "load":
			case "complete":
			case "discard":
			case "progress":
				backDict["action"] = _action;
				break;
		}

		switch (_cell.Event.EventType)
		{
			case RBEEventType.Individual:
				backDict["type"] = "Individual";
				break;
			case RBEEventType.Faction:
				backDict["type"] = "Faction";
				break;
			case RBEEventType.FTUE_Achievement:
				backDict["type"] = "FTUE_Achievement";
				break;
			case RBEEventType.Achievement:
				backDict["type"] = "Achievement";
				// Calls AccumulateExperience with GameAchievementClaimCount and 1 every time an
				// achievement cell is tracked, whatever the action.
				Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.AccumulateExperience(GameAchievementClaimCount, 1);
				break;
			case RBEEventType.Mission:
				backDict["type"] = "Mission";
				break;
		}

		backDict["mission_id"] = _cell.Event.ID;
		backDict["mission_name"] = _cell.Event.EventName;
		backDict["mission_description"] = _cell.Event.Description;
		backDict["condition"] = _cell.PointMethod.CompletionCondition;
		// Uses up the static mission transaction ID, which is cleared after sending.
		backDict[ParamTransId] = lastMissionTransaction;

		// recent ui change
		if (_cell.MSEntry != null && _cell.MSEntry.RewardEntries != null)
		{
			// Rewards are numbered from 1 by list position, and null entries leave a gap in the
			// numbering. Quantities are sent as float.
			for (int i=0; i<_cell.MSEntry.RewardEntries.Count; i++)
			{
				int iIndex = i+1;
				if (_cell.MSEntry.RewardEntries[i] != null && _cell.MSEntry.RewardEntries[i].ItemRewarded != null)
				{
					var tmpKey = "reward_" + iIndex.ToString() + "_quantity";
					backDict[tmpKey] = (float)_cell.MSEntry.RewardEntries[i].Amount;

					tmpKey = "reward_item_" + iIndex.ToString();
					backDict[tmpKey] = _cell.MSEntry.RewardEntries[i].ItemRewarded.GetItemID();
				}
			}
		}

		RBEPointMethodData pointMethod = _cell.PointMethod;
		if (!string.IsNullOrEmpty(pointMethod.CompletionType1))
		{
			backDict["action_requirement"] = pointMethod.CompletionType1;
		}
		if (!string.IsNullOrEmpty(pointMethod.CompletionType2))
		{
			backDict["char_requirement"] = pointMethod.CompletionType2;
		}

		TrackEvent (EventMission, backDict);

		lastMissionTransaction = null;
	}
	#endregion

	#region SimBattle
	public const string EventSimBattle = "battle_sim";

	/// <summary>
	/// Sim battle state: StartSimBattle resets it, UpdateSimBattleResult fills the counters, and
	/// TrackSimBattle sends and clears it.
	/// </summary>
	private Dictionary<string, object> simBattleDict;
	/// <summary>
	/// Ten slots; slot k counts the result updates that had more than k matching loot rewards.
	/// </summary>
	private int[] simLootCount = new int[10];
	private List<RewardRangeEntry> simLootRewards = new List<RewardRangeEntry>();

	public void StartSimBattle(int _sim_count, QuestData _q, int _diff, List<RewardRangeEntry> _loot_rewards)
	{
		simBattleDict = new Dictionary<string, object>();

		// The counters are zeroed in place, and the caller's reward list is stored by reference.
		for (int i=0; i<simLootCount.Length; i++)
		{
			simLootCount[i] = 0;
		}

		simLootRewards = _loot_rewards;

		string mode = "PvE";

		// The mode is chosen in this order: a fight-card league gives "Invasion", a limited-time
		// league gives "Limited Time Quest", and anything else gives "PvE".
		if (_q.League.IsFightCard)
			mode = "Invasion";        // FUT-9485: InvasionMode renamed to FightCard
		else if (_q.League.LimitedTimeLeague)
			mode = "Limited Time Quest";

		simBattleDict["map_name"] = _q.ID;
		simBattleDict["concurrent_sims"] = _sim_count;
		simBattleDict["mastery_number"] = _diff;
		simBattleDict["mode"] = mode;
	}

	/// <summary>
	/// League-based sims are always recorded as "Invasion", with the ticket count in
	/// concurrent_sims.
	/// </summary>
	public void StartSimBattle(int _sim_ticket_used, LeagueData _league, int _diff, List<RewardRangeEntry> _loot_rewards)
	{
		simBattleDict = new Dictionary<string, object>();

		for (int i=0; i<simLootCount.Length; i++)
		{
			simLootCount[i] = 0;
		}

		simLootRewards = _loot_rewards;

		simBattleDict["map_name"] = _league.ID;
		simBattleDict["concurrent_sims"] = _sim_ticket_used;
		simBattleDict["mastery_number"] = _diff;
		simBattleDict["mode"] = "Invasion";		// FUT-9485: InvasionMode renamed to FightCard
	}

	public void UpdateSimBattleResult(List<RewardEntry> _rewards)
	{
		// Each reward that matches an expected loot entry by item ID advances to the next slot.
		// Example: a first call with 3 matches and a second with 2 give counts [2, 2, 1, 0, ...].
		int index = 0;

		foreach (RewardEntry entry in _rewards)
		{
			for (int i=0; i<simLootRewards.Count; i++)
			{
				if (entry.GetItemID() == simLootRewards[i].Entry.GetItemID())
				{
					// Matches beyond the tenth slot are not counted.
					if (index < simLootCount.Length)
					{
						simLootCount[index]++;
						index++;
					}
					break;
				}
			}
		}
	}

	public void TrackSimBattle(string _battle_id)
	{
		if (simBattleDict == null) { return; }

		simBattleDict[ParamTransId] = _battle_id;

		// Keys run loot_box1_opens, loot_box2_opens and so on, stopping at the first empty slot.
		for (int i=0; i<simLootCount.Length; i++)
		{
			if (simLootCount[i] > 0)
			{
				int iCount = i + 1;
				var key = "loot_box" + iCount.ToString() + "_opens";
				simBattleDict[key] = simLootCount[i];
			}
			else
			{
				break;
			}
		}

		TrackEvent(EventSimBattle, simBattleDict);

		// Cleared, so a second TrackSimBattle without a new start sends nothing.
		simBattleDict = null;
		simLootRewards = null;
	}
	#endregion


	#region Offer Contents
	public const string EventOfferContents = "offer_contents";

	public void TrackOfferContents(List<OffersData> _db)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();

		for (int i = 0; i < _db.Count; i++)
		{
			// The buffer is cleared and copied for each offer, so every event gets its own
			// dictionary.
			backDict.Clear();

			backDict["offer_id"] = _db[i].ID;
			backDict[ParamTransItemName] = _db[i].StoreItemName;
			backDict["quantity"] = _db[i].Stock;

			TrackEvent(EventOfferContents, new Dictionary<string, object>(backDict));
		}
	}
	#endregion

	#region Start Purchase Track
	/// <summary>
	/// Adds the type, discount and offer context, then hands off to the base TrackStartPurchase.
	/// </summary>
	public void TrackStartPurchase(string productID, int count, string iapType, float discountPercent, string contextOfOffer)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();
		backDict["type"] = iapType;
		backDict["discount_percent"] = discountPercent;
		backDict["context_of_offer"] = contextOfOffer;

		TrackStartPurchase(productID, count, backDict);
	}
	#endregion

	#region Finish Purchase Track
	public void TrackFinishPurchase(LORNETIAAnalyticsManager.FinishPurchaseResult result, string transactionID, string iapType, string productID, string failReason)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();
		switch (result)
		{
		case LORNETIAAnalyticsManager.FinishPurchaseResult.Success:
			{
				backDict["type"] = iapType;
				// On success, the transaction ID comes from the IAP manager's current purchase
				// when one exists; an empty analytics ID is sent as null.
				if (LORNETIASingleton<KFFIAPManager>.HasInstance)
				{
					KFFIAPManager.PendingPurchase pendingPurchase = LORNETIASingleton<KFFIAPManager>.Instance.getCurrentPurchase();
					if (pendingPurchase != null)
					{
						if (string.IsNullOrEmpty(pendingPurchase.m_AnalyticsId))
						{
							backDict[ParamTransId] = null;	// unknown transaction	
						}
						else
						{
							backDict[ParamTransId] = pendingPurchase.m_AnalyticsId;     // use custom transaction id as valid id
						}
					}
				}
				break;
			}
		case LORNETIAAnalyticsManager.FinishPurchaseResult.Cancel:
			{
				break;
			}
		case LORNETIAAnalyticsManager.FinishPurchaseResult.ReceiptFail:
		case LORNETIAAnalyticsManager.FinishPurchaseResult.Fail:
			{
				// Both failure kinds send the reason; a cancel sends only the product ID.
				backDict["fail_reason"] = failReason;
				break;
			}
		}

		backDict[ParamProductId] = productID;
		TrackFinishPurchase(result, transactionID, backDict);
	}
	#endregion

	#region External IP
	public const string EventReceiveExternalIP = "receive_external_ip";
	public const string ParamExternalIP = "external_ip";

	public virtual void TrackReceiveExternalIP(string externalIP, Dictionary<string, object> extras)
	{
		// The extras are copied, so the caller's dictionary is unchanged.
		Dictionary<string, object> backDict = new Dictionary<string, object>(extras);
		backDict[ParamExternalIP] = externalIP;

		TrackEvent(EventReceiveExternalIP, backDict);
	}
	#endregion

	#region Age Gate
	public const string EventAgeGate = "age_gate";
	public const string ParamAge = "age";

	public virtual void TrackAgeGate(int age, bool isUnderage, Dictionary<string, object> extras)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>(extras);
		// Underage users are recorded with age 0 rather than the age they entered.
		backDict[ParamAge] = isUnderage ? 0 : age;

		TrackEvent(EventAgeGate, backDict);
	}
	#endregion

	#region Ad Track
	public const string EventAdSurfaced = "ad_surfaced";
	public const string ParamType = "type";
	public const string ParamContext = "context_of_offer";

	public virtual void TrackAdSurfaced(string type, WPAdsPlacementType context, Dictionary<string, object> extras)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>(extras);
		backDict[ParamType] = type;
		backDict[ParamContext] = context.ToString();

		TrackEvent(EventAdSurfaced, backDict);
	}

	public const string EventAdStart = "ad_start";

	public void TrackAdWatchBegin(bool isOptionalAd, string adTypeString, WPAdsPlacementType _context)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"is_optional", isOptionalAd},
			{"ad_type", adTypeString},
			{"context_of_offer", _context.ToString()},
		};
		TrackEvent(EventAdStart, backDict);
	}
	public const string EventAdEnd = "ad_end";
	/// <summary>
	/// The end event always sends a null context.
	/// </summary>
	public void TrackAdWatchEnd(bool isOptionalAd, string adTypeString)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"is_optional", isOptionalAd},
			{"ad_type", adTypeString},
			{"context_of_offer", null},
		};

		TrackEvent(EventAdEnd, backDict);
	}
	#endregion

	#region Loading track
	public const string EventLoadingEnds = "loading_ends";
	public void TrackLoadingEnds(float time, string loadingType)
	{
		// Seconds are sent as whole milliseconds, so 1.2345 becomes 1234.
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"load_time_ms", (int)(time*1000)},
			{"loading_type", "StartupAssetBundles"},
		};

		TrackEvent(EventLoadingEnds, backDict);
	}
	#endregion

	#region client crash track
	public const string EventClientCrash = "client_crash";
	public void TrackClientCrash(UnityEngine.CrashReport _report)
	{
		// Only the stack trace text and the report time are filled in; the other keys are sent as
		// empty strings.
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"exception", string.Empty},
			{"is_kill", string.Empty},
			{"signal", string.Empty},
			{"stacktrace", _report.text},
			{"incident_id", string.Empty},
			{"type", string.Empty},
			{ParamTransTime, _report.time.ToString()},
		};

		TrackEvent(EventClientCrash, backDict);
	}
	#endregion

	#region FactionFeud

	public const string EventFFLineups = "ff_lineups";
	public const string EventFFTeams = "ff_teams";
	public const string EventFFSkirmishes = "ff_skirmishes";

	public static bool IsAutofillFactionFeudLineup;

	public void TrackFactionFeudLineups()
	{
		// Needs a current roster with a lineup ID; otherwise nothing is sent.
		if (Singleton<FactionFeudManager>.Instance.curPlayerRoster == null || string.IsNullOrEmpty(Singleton<FactionFeudManager>.Instance.curPlayerRoster.lineupID))
		{
			return;
		}

		FightClubController controller = Singleton<UIManager>.Instance.TryGetScreen<FightClubController>();
		// Autofill is read from the fight club screen if it is open, and is false otherwise.
		bool autofilled = controller != null && controller.IsAutofill();

		WrestlerItem[][] wrestlerTeams = Singleton<FactionFeudManager>.Instance.curPlayerRoster.wrestlerTeams;
		int[] sizes = new int[3];
		int[] powers = new int[3];

		// Covers up to three squads. Missing squads stay at size 0 and power 0, and null slots are
		// not counted.
		for (int i=0; i<3; i++)
		{
			if (i >= wrestlerTeams.Length)
				break;

			int found = 0;
			int power = 0;

			foreach (WrestlerItem teamWrestler in wrestlerTeams[i])
			{
				if (teamWrestler != null)
				{
					found++;
					power += teamWrestler.Talent;
				}
			}

			sizes[i] = found;
			powers[i] = power;
		}

		Dictionary<string, object> dict = new Dictionary<string, object>()
		{
			{ "lineup_id", Singleton<FactionFeudManager>.Instance.curPlayerRoster.lineupID },
			{ "squad_1_size", sizes[0] },
			{ "squad_1_power", powers[0] },
			{ "squad_2_size", sizes[1] },
			{ "squad_2_power", powers[1] },
			{ "squad_3_size", sizes[2] },
			{ "squad_3_power", powers[2] },
			{ "autofill", autofilled},
		};

		TrackEvent(EventFFLineups, dict);
	}

	public void TrackFactionFeudTeams()
	{
		if (Singleton<FactionFeudManager>.Instance.curAllianceMatchup == null)
		{
			return;
		}

		// Lineup IDs are sent as a string array in member order.
		string[] lineups = new string[Singleton<FactionFeudManager>.Instance.curAllianceMatchup.members.Length];
		int lineupsIndex = 0;
		foreach (var player in Singleton<FactionFeudManager>.Instance.curAllianceMatchup.members)
		{
			lineups[lineupsIndex++] = player.lineupID;
		}

		Dictionary<string, object> dict = new Dictionary<string, object>()
		{
			{ "team_id", Singleton<FactionFeudManager>.Instance.curAllianceMatchup.teamID },
			{ "lineup_ids", lineups },
		};

		TrackEvent(EventFFTeams, dict);
	}

	public void TrackFactionFeudSkirmishes()
	{
		// Needs both matchups and the feud, and the alliance matchup must be active.
		if (Singleton<FactionFeudManager>.Instance.curAllianceMatchup == null ||
			Singleton<FactionFeudManager>.Instance.curOpponentMatchup == null ||
			Singleton<FactionFeudManager>.Instance.curFactionFeud == null ||
			!Singleton<FactionFeudManager>.Instance.curAllianceMatchup.isActive)
		{
			return;
		}

		// "Search for opponent" begins the instant the player starts matchmaking process for team war.  It isn't always visible, but it can be seen if the player check his roster
		// Let's make sure this timestamp matches the one on the XML
		uint searchTime = UnityExtensions.UnixTimestamp(Singleton<FactionFeudManager>.Instance.curAllianceMatchup.startTime);

		// offset to now
		uint search_time_offset = searchTime - (uint)Singleton<FactionFeudManager>.Instance.curAllianceMatchup.searchStartTime;
		// start_time is the matchup start in Unix seconds, and search_time is that start minus the
		// search start.
		uint start_time = searchTime;

		// Make sure the end timestamp is based off of the FactionFeud timer.  Do not use the matchup end time, because the matchup end time lingers on a while after the trap lines appear

		uint end_times = start_time + (uint)(Singleton<FactionFeudManager>.Instance.curFactionFeud.warTimer * 60);
		// The end is the earlier of two times: the start plus the war timer in minutes, and the
		// feud's end. Example: a start of 1000 with a 30-minute timer gives 2800, so a feud end of
		// 2500 wins.
		uint end_timef = UnityExtensions.UnixTimestamp(Singleton<FactionFeudManager>.Instance.curFactionFeud.endTime);
		uint end_time = System.Math.Min(end_times, end_timef);

		Dictionary<string, object> dict = new Dictionary<string, object>()
		{
			{ "search_time", search_time_offset },
			{ "start_time", start_time },
			{ "end_time", end_time },
			{ "team_1_id", Singleton<FactionFeudManager>.Instance.curAllianceMatchup.teamID },
			{ "team_2_id", Singleton<FactionFeudManager>.Instance.curOpponentMatchup.teamID },
		};

		TrackEvent(EventFFSkirmishes, dict);
	}

	#endregion

	#region Navigation action Track

	public const string EventNavActions = "nav_actions";
	/// <summary>
	/// Only navigations that land on one of these screens are tracked.
	/// </summary>
	private string[] resultsOfInterest = new string[]{ "frontEnd_gacha_details", "frontEnd_store_detail", "frontEnd_cash_contract_details", "frontEnd_grabBag" };

	/// <summary>
	/// Deeplink context captured by TrackDeeplinkStart. While deeplinkOrigin is non-empty, it
	/// replaces the UI stack and last press in nav events, until TrackDeeplinkEnd clears it.
	/// </summary>
	private string deeplinkNavElementName;
	private string deeplinkSubNavElementName;
	private string deeplinkOrigin;

	public void TrackNavActions(string result, string _prod_id)
	{
		if (UnityExtensions.IndexOf(resultsOfInterest, result) < 0)
		{
			return;
		}

		string navElementName;
		string subNavElementName;
		string origin;

		if (string.IsNullOrEmpty(deeplinkOrigin))
		{
			GetUIStackNames(out navElementName, out subNavElementName);
			LORNETIATouchInputModule inputModule = EventSystem.current.currentInputModule as LORNETIATouchInputModule;
			// The origin is the input module's last pressed element name, or an empty string when
			// the module is another type or has no name.
			origin = (inputModule != null ? inputModule.LastPressedName : null) ?? string.Empty;
		}
		else
		{
			navElementName = deeplinkNavElementName;
			subNavElementName = deeplinkSubNavElementName;
			origin = deeplinkOrigin;
		}

		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{ "nav_element_name", navElementName },
			{ "sub_nav_element_name", subNavElementName },
			{ "origin", origin },
			{ "result", result },
		};

		if (!string.IsNullOrEmpty(_prod_id))
		{
			backDict["prod_id"] = _prod_id;
		}

		TrackEvent(EventNavActions, backDict);
	}

	public void TrackPurchaseNavActions(string productID, string packageID, string offerID = "")
	{
		// The result joins the product, package and offer IDs with spaces, giving "p1 pkg1 " when
		// no offer is passed.
		string result = productID + " " + packageID + " " + offerID;

		string navElementName;
		string subNavElementName;
		GetUIStackNames(out navElementName, out subNavElementName);

		string origin;
		LORNETIATouchInputModule inputModule = EventSystem.current.currentInputModule as LORNETIATouchInputModule;
		origin = (inputModule != null ? inputModule.LastPressedName : null) ?? string.Empty;

		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{ "nav_element_name", navElementName },
			{ "sub_nav_element_name", subNavElementName },
			{ "origin", origin },
			{ "result", result },
		};

		TrackEvent(EventNavActions, backDict);
	}

	/// <summary>
	/// Captures the current UI stack and origin at deeplink start; TrackNavActions uses these until
	/// TrackDeeplinkEnd.
	/// </summary>
	public void TrackDeeplinkStart(string uri)
	{
		GetUIStackNames(out deeplinkNavElementName, out deeplinkSubNavElementName);
		deeplinkOrigin = uri;
		LORNETIATouchInputModule inputModule = EventSystem.current.currentInputModule as LORNETIATouchInputModule;
		// The last pressed element is appended in parentheses, giving "uri (button)".
		if (inputModule != null && inputModule.LastPressedName != null)
		{
			deeplinkOrigin += " (" + inputModule.LastPressedName + ")";
		}
	}

	public void TrackDeeplinkEnd()
	{
		deeplinkOrigin = null;
	}

	/// <summary>
	/// With no screen, both names are empty. With a popup on top, the popup is the sub element and
	/// the nav element is the first non-popup screen in ScreenList, searched from index 1.
	/// Otherwise the top screen is the nav element.
	/// </summary>
	void GetUIStackNames (out string navElementName, out string subNavElementName)
	{
		UIScreen topScreen = Singleton<UIManager>.Instance.TopScreen();
		List<UIScreen> screenList = Singleton<UIManager>.Instance.ScreenList;

		if (topScreen == null)
		{
			navElementName = subNavElementName = string.Empty;
		}
		else if (topScreen is PopupContentScreen)
		{
			navElementName = string.Empty;
			for (int i = 1; i < screenList.Count; i++)
			{
				if (!(screenList[i] is PopupContentScreen))
				{
					navElementName = screenList[i].m_PrefabShortName;
					break;
				}
			}
			subNavElementName = topScreen.m_PrefabShortName;
		}
		else
		{
			navElementName = topScreen.m_PrefabShortName;
			subNavElementName = string.Empty;
		}
	}
	#endregion

	#region BattleActionTrack
	public const string EventBattleAction	= "ftue_battle_actions";
	public const string ParamActionType 	= "type";

	public void TrackBattleAction(string action_type)
	{
		// Tracked only while tutorials are incomplete, or when no tutorial controller exists.
		if (Singleton<TutorialController>.HasInstance && Singleton<TutorialController>.Instance.IsAllTutorialComplete()) { return; }

		// A battle without an ID gets "<player name>__<unix seconds>", kept in mBattleID for later
		// actions.
		if (string.IsNullOrEmpty(mBattleID))
		{
			uint timeBattleStart = UnityExtensions.UnixTimestamp (TFUtils.ServerTimeUtc);
			var battle_start_time = timeBattleStart.ToString();
			mBattleID = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.PlayerName + "__" + battle_start_time;
		}

		Dictionary<string, object> backDict = new Dictionary<string, object>();
		backDict[ParamActionType] = action_type;
		backDict["play_id"] = mBattleID;

		QuestData quest = Singleton<PlayerInfoScript>.Instance.StateData.CurrentActiveQuest;
		if (quest != null)
		{
			backDict["map_name"] = quest.ID;
		}
		else
		{
			backDict["map_name"] = "unknown";
		}

		TrackEvent(EventBattleAction, backDict);
	}
	#endregion

	#region NarrativeActionTrack
	public const string EventNarrativeAction = "narrative_step_ends";

	public void TrackNarrativeAction(string _id, int _step, int _sec, bool _end)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"narrative_id", _id},
			{ParamFteStep, _step},
			{ParamDuration, _sec},
			{ParamFteComplete, _end},
		};

		// The active tutorial step ID is added when a tutorial state is active.
		TutorialState pActiveTutorialState = TutorialController.GetActiveState();
		if (pActiveTutorialState != null)
		{
			backDict.Add("tutorial_step_id", pActiveTutorialState.ID);
		}

		TrackEvent(EventNarrativeAction, backDict);
	}
	#endregion

	#region Terms of Service
	public const string EventTOSAction	= "terms_of_service";

	public void TrackTOSAction(string _action, bool _update, int _version)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"action", _action},
			{"is_update", _update},
			{"version", _version}
		};

		TrackEvent(EventTOSAction, backDict);
	}
	#endregion

	#region DeviceInfoTrack
	/// <summary>
	/// Clears the per-user and device properties, through the queue if the manager is not ready
	/// yet. The player name is set to the literal string "null" instead of being cleared.
	/// </summary>
	public void ClearDevicePropertiesForUser()
	{
		ClearProperty(PPT_PlayerLevel, typeof(int));
		ClearProperty(PPT_HC, typeof(int));
		ClearProperty(PPT_SC, typeof(int));
		ClearProperty(PPT_PosterBalance, typeof(int));
		ClearProperty(PPT_CharactersOwned, typeof(int));

		ClearProperty(PPT_EvoTokens, typeof(int));
		ClearProperty(PPT_GachaPremium, typeof(int));
		ClearProperty(PPT_GachaPVP, typeof(int));
		ClearProperty(PPT_GachaAlliance, typeof(int));
		ClearProperty(PPT_GachaQuest, typeof(int));
		ClearProperty(PPT_SkinToken, typeof(int));

		ClearProperty(PPT_AllianceID, typeof(string));
		ClearProperty(PPT_AllianceName, typeof(string));
		ClearProperty(PPT_AllianceMembers, typeof(int));
		ClearProperty(PPT_AllianceRank, typeof(int));
		ClearProperty(PPT_AllianceRole, typeof(string));

		ClearProperty(PPT_EloScore, typeof(int));
		ClearProperty(PPT_PvpPoints, typeof(int));

		ClearProperty(PPT_AssetBundle, typeof(string));

		ClearProperty(PPT_Marketing, typeof(bool));
		SetProperty(PPT_PlayerName, "null");

		ClearProperty(PPT_InternalDevice, typeof(bool));
		ClearProperty(PPT_GpuName, typeof(string));
		ClearProperty(PPT_SystemMemory, typeof(int));
		ClearProperty(PPT_GraphicsMemory, typeof(int));
		ClearProperty(PPT_PushEnabled, typeof(bool));
	}

	public void SetDevicePropertiesForUser()
	{
		WPPlayerData playerData = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;

		// set player id asap
		SetProperty(PPT_PlayerID, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ID);

		// player name
		SetProperty(PPT_PlayerName, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.Name);

		// player level
		SetProperty(PPT_PlayerLevel, playerData.GetPlayerRank());

		// asset bundle
		SetProperty(PPT_AssetBundle, KFFLODManager.IsLowEndDevice() ? "low" : "high");

		// _HC, _SC
		WPResourceData resourceData = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		SetProperty(PPT_HC, resourceData.HardCurrency);
		SetProperty(PPT_SC, resourceData.SoftCurrency);

		// _CharactersOwned
		SetProperty(PPT_CharactersOwned, resourceData.Wrestlers.Count);

		// Token balances are set only when positive, so a zero balance leaves any earlier value in
		// place; the alliance token entry is fixed at 0.
		var POSTER_BAGS = new Dictionary<string, int>()
		{
			{ PPT_PosterBalance, resourceData.GetTotalPosterCount() },	// not appliable yet (posters)
			{ PPT_GachaPremium, resourceData.GetCurrencyAmount("PremiumGachaToken") },	// need update
			{ PPT_GachaPVP, resourceData.GetCurrencyAmount("PVPGachaToken") },
			{ PPT_GachaQuest, resourceData.GetCurrencyAmount("QuestGachaToken") },
			{ PPT_SkinToken, resourceData.GetCurrencyAmount("SkinShardToken") },
			{ PPT_GachaAlliance, 0 },	// not applicable yet (alliance)
		};

		foreach (var currencyToken in POSTER_BAGS)
		{
			if (currencyToken.Value > 0)
				SetProperty(currencyToken.Key, currencyToken.Value);
		}

		// _AllianceID, _AllianceName
		AllianceData pAlliance = Singleton<AllianceManager>.Instance.PlayerAlliance;
		// Alliance properties are set only for an alliance with a real name; otherwise they are
		// left as they were.
		if (pAlliance != null && pAlliance.hasRealAllianceName())
		{
			SetProperty(PPT_AllianceID, pAlliance.ID);
			SetProperty(PPT_AllianceName, pAlliance.Name);
			SetProperty(PPT_AllianceMembers, pAlliance.MemberCount);

			// Calculate Rank and Role for Members tab
			AllianceUserData memberData = Singleton<AllianceManager>.Instance.GetAllianceUserData(Singleton<SessionManager>.Instance.PlayerID);
			FactionPermissionData permData = memberData == null ? null : FactionPermissionsDataManager.GetMemberPermissions(memberData);

			if (permData != null)
			{
				SetProperty(PPT_AllianceRank, permData.FactionRank);
				SetProperty(PPT_AllianceRole, permData.ID);
			}
		}

		// tournament entry info
		if (ICMultiplayer.lastTournamentPlayerData != null)
		{
			SetProperty(PPT_EloScore, ICMultiplayer.lastTournamentPlayerData.rankpoint);
			SetProperty(PPT_PvpPoints, ICMultiplayer.lastTournamentPlayerData.fame);
		}

		// Pushes currency, rank, health pack and roster attributes to segmentation, ending with
		// one refresh request.
		ForceUpdateUserAttributeForLeanplum();

		// The internal-device property is the inverse of IsProduction, and the filter attribute
		// below is "Test" outside production and empty within it.
		SetProperty(PPT_InternalDevice, !IsProduction);
		SetProperty(PPT_GpuName, SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName);
		SetProperty(PPT_SystemMemory, SystemInfo.systemMemorySize);
		SetProperty(PPT_GraphicsMemory, SystemInfo.graphicsMemorySize);
		SetProperty(PPT_PushEnabled, KFFCSUtils.IsPushNotificationsEnabled());
		SetUserAttributeForLeanplum(LP_FILTER_TYPE, IsProduction ? "" : "Test");	// Any fake test data can be filterd from mass data manipulation.
	}

	public void SetAbGroup(string BlueprintID)
	{
		SetProperty(PPT_ABGroup, BlueprintID);
	}
	#endregion

	#region _LP_Triggering/Tracking_

	public void TriggerInterstitialForLeanPlum(string name, string paramName = "", string paramVal = "")
	{
		// Interstitial triggers fire only after FTUE completes. The single parameter is added only
		// when both its name and its value are non-empty.
		if (Singleton<TutorialController>.HasInstance && Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			Dictionary<string, object> dictParams = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramVal))
			{
				dictParams[paramName] = paramVal;
			}

			LORNETIASingleton<LORNETIASegmentationManager>.Instance.TrackCustomEvent(name, dictParams);
		}
	}

	/// <summary>
	/// Each overload sets one profile attribute and, unless forceUpdate is false, schedules a
	/// delayed content refresh. Callers here that set several attributes pass false for all but the
	/// last.
	/// </summary>
	public void SetUserAttributeForLeanplum(string atr_name, int val, bool forceUpdate = true)
	{
		// handoff to KS manager
		LORNETIASingleton<LORNETIASegmentationManager>.Instance.SetProfileCustom(atr_name, val);
		if (forceUpdate)
		{
			UpdateSegmentationVariables();
		}
	}

	public void SetUserAttributeForLeanplum(string atr_name, float val, bool forceUpdate = true)
	{
		// handoff to KS manager
		LORNETIASingleton<LORNETIASegmentationManager>.Instance.SetProfileCustom(atr_name, val);
		if (forceUpdate)
		{
			UpdateSegmentationVariables();
		}
	}

	private void UpdateSegmentationVariables()
	{
		// Only one refresh coroutine runs at a time; requests made during the wait are absorbed
		// into it.
		if (coUpdateSegmentationVariables == null)
		{
			coUpdateSegmentationVariables = StartCoroutine(UpdateSegmentationVariablesCoroutine());
		}
	}

	private IEnumerator UpdateSegmentationVariablesCoroutine()
	{
		// The six-second wait lets a burst of attribute changes collect before one
		// ForceContentUpdate.
		yield return new WaitForSeconds(6f);
		// The handle is cleared before the update, so attributes set after this point schedule a
		// new refresh.
		coUpdateSegmentationVariables = null;
		LORNETIASingleton<LORNETIASegmentationManager>.Instance.ForceContentUpdate();
	}

	public void SetUserAttributeForLeanplum(string atr_name, string val, bool forceUpdate = true)
	{
		// handoff to KS manager
		LORNETIASingleton<LORNETIASegmentationManager>.Instance.SetProfileCustom(atr_name, val);
		if (forceUpdate)
		{
			UpdateSegmentationVariables();
		}
	}

	public void SetUserAttributeForLeanplumSS()
	{
		WrestlerItem ss = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetHighestTalentSS();
		if (ss != null)
		{
			SetUserAttributeForLeanplum(LP_Highest_SS, ss.Form.ID, false);
		}
		// The count setter uses the default forceUpdate, so this method always ends with a refresh
		// request.
		SetUserAttributeForLeanplum(LP_SS_Count, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count);
	}

	// Update all needed user data.
	public void ForceUpdateUserAttributeForLeanplum()
	{
		SetUserAttributeForLeanplum(LP_HC, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HardCurrency, false);
		SetUserAttributeForLeanplum(LP_SC, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.SoftCurrency, false);
		SetUserAttributeForLeanplum(LP_PlayerRank, Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetPlayerRank(), false);
		SetUserAttributeForLeanplum(LP_HealthPack, Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.HealthPack, false);
		// Only the last setters, reached through SetUserAttributeForLeanplumSS, request a refresh.
		SetUserAttributeForLeanplumSS();
	}

	//Track Last purchased
	public void TrackLeanPlumLastPurchase(int _usd_amount)
	{
		float _usd = _usd_amount/100f;	// default all is in "dollar" unit, we need "person's currency unit," but usd is fine.

		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{ "dollar_amount", _usd },
		};

		// The amount goes out twice: as a marketing event, which is dropped before FTUE completes,
		// and as a user attribute with a refresh. Example: 499 cents becomes 4.99.
		TrackLeanPlumMarketingEvent(LP_LAST_PURCHASE, backDict);
		SetUserAttributeForLeanplum(LP_LAST_PURCHASE_UA, _usd); // set and forceUpdate
	}

	//Track last recruites
	public void TrackLeanPlumLastRecruite(string _class, int _rarity_index)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>()
		{
			{"class", _class},
			{"rarity", _rarity_index}
		};

		TrackLeanPlumMarketingEvent(LP_SS_LAST_RECRUIT, backDict);
		// Attribute keys get an "lp." prefix, as in "lp.last_recruit.class"; only the rarity
		// setter requests a refresh.
		string key = "lp." + LP_SS_CLASS_LAST_RECRUIT;
		SetUserAttributeForLeanplum(key, _class, false);
		key = "lp." + LP_SS_RARITY_LAST_RECRUIT;
		SetUserAttributeForLeanplum(key, _rarity_index);

		TrackLeanPlumTotalTalent(false);
		TrackLeanPlumCharacterCount(true);
	}

	public void TrackLeanPlumTotalTalent(bool _force_update = true)
	{
		if (Singleton<PlayerInfoScript>.HasInstance)
		{
			int total_power = 0;
			int average_power = 0;
			int cSS = 0;

			// Null entries are skipped and not counted. The average uses integer division, so 250
			// over 3 gives 83, and an empty roster gives 0.
			foreach (WrestlerItem ssData in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
			{
				if (ssData == null){continue;}
				total_power += ssData.Talent;
				cSS++;
			}

			if (cSS == 0)
			{
				average_power = 0;
			}
			else
			{
				average_power = total_power / cSS;
			}

			{
				string key = "lp." + LP_TALENT_TOTAL;
				SetUserAttributeForLeanplum(key, total_power, false);
				key = "lp." + LP_TALENT_AVERAGE;
				SetUserAttributeForLeanplum(key, average_power, _force_update);
			}
		}

		// Also refreshes the recruited-roster attribute, which always requests a refresh itself.
		TrackLeanPlumCharacterRecruited();
		TrackLeanPlumCharacterLevel();
	}

	// using number instead of none-numerial is better for segmentations, say tiers.
	public void TrackLeanPlumCharacterCount(bool _force_update = true)
	{	// typically, this will generate 6 + 2 + 11 UAs = 19 UA
		if (Singleton<PlayerInfoScript>.HasInstance)
		{
			//Color Count calculation Red, Blue etc
			Dictionary<string, int> colorArray = new Dictionary<string, int>();
			Dictionary<string, int> rarityArray = new Dictionary<string, int>();
			Dictionary<string, string> gearArray = new Dictionary<string, string>();


			int gearLevel = 1;
			int rarityValue = 1;
			string rarityStr;
			foreach (WrestlerItem wrestlerData in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
			{
				if (wrestlerData == null) { continue; }

				// Colour counts are keyed by the main gem type's name; rarityStr is reused as a
				// scratch key for all three maps.
				GemType type = wrestlerData.GetMainGemType();
				rarityStr = type.ToString();

				if (!colorArray.ContainsKey(rarityStr))
				{
					colorArray[rarityStr] = 0;
				}
				colorArray[rarityStr] = colorArray[rarityStr] + 1;

				// Find the max rarity for similar tracking.
				int instance_rarity = wrestlerData.Form.Rarity;
				// The maximum rarity and gear level both start at 1, so the loops below always
				// emit at least level 1.
				if (instance_rarity > rarityValue)
				{
					rarityValue = instance_rarity;
				}

				rarityStr = Convert.ToString(instance_rarity);
				if (!rarityArray.ContainsKey(rarityStr))
				{
					rarityArray[rarityStr] = 0;
				}
				rarityArray[rarityStr] = rarityArray[rarityStr] + 1;

				// Find Max Gear Tier in possession
				int instance_gear = wrestlerData.GearLevel;
				if (instance_gear > gearLevel)
				{
					gearLevel = instance_gear;
				}

				rarityStr = Convert.ToString(instance_gear);
				if(gearArray.ContainsKey(rarityStr))
				{
					// Group IDs at the same gear level are joined with ';', and duplicates are
					// kept.
					gearArray[rarityStr] = gearArray[rarityStr] + ";" + wrestlerData.Form.GroupID;
				}
				else
				{
					gearArray[rarityStr] = wrestlerData.Form.GroupID;
				}
			}

			foreach (KeyValuePair<string, int> colorItem in colorArray)
			{
				// The key is LP_SS_HAVE_CLASS, a dot, and the lowercased type name.
				string key = LP_SS_HAVE_CLASS + "." + colorItem.Key.ToLower();
				SetUserAttributeForLeanplum(key, colorItem.Value, false);
			}

			// Levels are capped at 12. Every level from 1 up to the cap is sent, with an empty
			// string when no character has that gear level.
			if (gearLevel > 12)
				gearLevel = 12;
			for (int i = 1; i <= gearLevel; i++)
			{
				string idx = i.ToString();
				string key = LP_SS_HAVE_GEAR + idx;

				string UAgear = String.Empty;
				if (gearArray.ContainsKey(idx))
				{
					UAgear = gearArray[idx];
				}

				SetUserAttributeForLeanplum(key, UAgear, false);
			}

			if (rarityValue > 12)
				rarityValue = 12;
			for (int i=1; i<=rarityValue; i++)
			{
				string idx = i.ToString();
				string key = LP_SS_HAVE_RARITY + idx;
				int value = 0;
				if (rarityArray.ContainsKey(idx))
				{
					value = rarityArray[idx];
				}

				bool last = false;

				// Only the highest rarity key requests a refresh, and only when _force_update is
				// true; the gem and gear keys never do.
				if (_force_update && i == rarityValue)
				{
					last = true;
				}

				SetUserAttributeForLeanplum(key, value, last);
			}
		}
	}

	public void TrackLeanPlumCharacterRecruited()
	{	// for notification
		if (Singleton<PlayerInfoScript>.HasInstance)
		{
			string player_SS_string = string.Empty;

			foreach (WrestlerItem ssData in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
			{
				if (ssData == null) { continue; }

				if (!string.IsNullOrEmpty(player_SS_string))
				{
					player_SS_string += ";";
				}

				// Each entry is "r<rarity>_<form ID>", joined with ';'. Example: rarity 3 form X
				// followed by rarity 5 form Y gives "r3_X;r5_Y".
				player_SS_string += string.Format("r{0}_{1}", ssData.Form.Rarity.ToString(), ssData.Form.ID);
			}

			string key = LP_SS_HAVE;
			SetUserAttributeForLeanplum(key, player_SS_string);
		}
	}

	public void TrackLeanPlumSeenOffer(bool _force_update = true)
	{	// size of sales/offers player viewed, based on: lastInteractedDateTime
		Dictionary<string, int> offer_dict = new Dictionary<string, int>();

		// Adding false cached data
		string previousOfferList = PlayerPrefs.GetString(LP_OFFER_SEEN_PREF_KEY);
		// A missing pref returns an empty string, which splits into one empty entry that is then
		// skipped.
		string[] previousOffers = previousOfferList.Split(';');
		for (int i = 0; i < previousOffers.Length; i++)
		{
			if (string.IsNullOrEmpty(previousOffers[i])) { continue; }

			if (!offer_dict.ContainsKey(previousOffers[i]))
			{
				offer_dict[previousOffers[i]] = 1;
			}
		}

		// Offers with an interaction date are added to the cached set; the dictionary is used only
		// for its keys.
		foreach (OffersData offer in DataManagerCore<OffersDataManager, OffersData>.Instance.GetDatabase())
		{
			if (offer.OfferInteractedDate != null)
			{
				if (!offer_dict.ContainsKey(offer.ID))
				{
					offer_dict[offer.ID] = 1;
				}
			}
		}

		// Send NotificationList
		if (offer_dict.Count > 0)
		{
			// The merged list is sent and written back, so an ID once seen stays in the list even
			// if the offer's date later clears.
			List<string> keys = new List<string>(offer_dict.Keys);
			string sUserSeenOfferAssetArray = string.Join(";", keys.ToArray());

			SetUserAttributeForLeanplum(LP_OFFER_SEEN, sUserSeenOfferAssetArray, _force_update);
			PlayerPrefs.SetString(LP_OFFER_SEEN_PREF_KEY, sUserSeenOfferAssetArray);
		}
		else if (_force_update)
		{
			UpdateSegmentationVariables();
		}
	}

	public void TrackLeanPlumPurchasedOffer(bool _force_update = true)
	{	// size of sales/offers player bought, based on: lastPurchaseDate
		Dictionary<string, int> offer_dict = new Dictionary<string, int>();

		// Adding false cached data
		string previousOfferList = PlayerPrefs.GetString(LP_OFFER_PURCHASED_PREF_KEY);
		string[] previousOffers = previousOfferList.Split(';');
		for (int i = 0; i < previousOffers.Length; i++)
		{
			if (string.IsNullOrEmpty(previousOffers[i])) { continue; }

			if (!offer_dict.ContainsKey(previousOffers[i]))
			{
				offer_dict[previousOffers[i]] = 1;
			}
		}

		foreach (OffersData offer in DataManagerCore<OffersDataManager, OffersData>.Instance.GetDatabase())
		{
			if (offer.OfferLastPurchaseDate != null)
			{
				if (!offer_dict.ContainsKey(offer.ID))
				{
					offer_dict[offer.ID] = 1;
				}
			}
		}

		{
			// Purchased IDs from player data are added to the cached and dated offers.
			List<string> purchasedID = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.GetPurchasedIDs();
			foreach (string purchaseOfferToken in purchasedID)
			{
				if (!offer_dict.ContainsKey(purchaseOfferToken))
				{
					offer_dict[purchaseOfferToken] = 1;
				}
			}

			// Send NotificationList
			if (offer_dict.Count > 0)
			{
				List<string> keys = new List<string>(offer_dict.Keys);
				string sUserBoughtOfferAssetArray = string.Join(";", keys.ToArray());

				SetUserAttributeForLeanplum(LP_OFFER_PURCHASED, sUserBoughtOfferAssetArray, _force_update);
				PlayerPrefs.SetString(LP_OFFER_PURCHASED_PREF_KEY, sUserBoughtOfferAssetArray);
			}
			else if (_force_update)
			{
				UpdateSegmentationVariables();
			}
		}
	}

	public void TrackLeanPlumCharacterLevel()
	{
	}

	//Track the pVp offer stock
	public void TrackLeanPlumOfferStock(bool _force_update = true)
	{
		Dictionary<string, object> backDict = new Dictionary<string, object>();

		// Send OFFER Stock
		foreach (OffersData offer in DataManagerCore<OffersDataManager, OffersData>.Instance.GetDatabase())
		{
			// Only the offer IDs are sent, joined with ';'; the stock numbers stored in the
			// dictionary are not part of the attribute.
			if (offer.ShouldShowStock())
			{
				backDict[offer.ID] = offer.Stock;
			}
		}

		// Send NotificationList
		if (backDict.Count > 0)
		{
			List<string> keys = new List<string>(backDict.Keys);
			string sOfferStockAssetArray = string.Join(";", keys.ToArray());

			SetUserAttributeForLeanplum(LP_OFFER_STOCK, sOfferStockAssetArray, _force_update);
		}
		else if (_force_update)
		{
			UpdateSegmentationVariables();
		}
	}

	//Track marketing event
	public void TrackLeanPlumMarketingEvent(string name, Dictionary<string, object> _dict)
	{
		// Marketing events are dropped until FTUE completes, and also when no tutorial controller
		// exists.
		if (Singleton<TutorialController>.HasInstance && Singleton<TutorialController>.Instance.IsFTUEComplete())
		{	// ignoring FTUE
			LORNETIASingleton<LORNETIASegmentationManager>.Instance.TrackCustomEvent(name, _dict);
		}
	}

	#endregion

	#region Ananlytics_Offers_V2


	public void SendLeanPlumSegmentDataTrack()
	{
		// Defers until the segmentation manager is initialized, checking once per frame.
		if (!DetachedSingleton<GameSegmentationManager>.Instance.IsInitialized)
		{
			StartCoroutine(SendLeanPlumSegmentDataTrack_Wait());
		}
		else
		{
			SendLeanPlumSegmentDataTrack_Process();
		}
	}

	private IEnumerator SendLeanPlumSegmentDataTrack_Wait()
	{
		while (!DetachedSingleton<GameSegmentationManager>.Instance.IsInitialized) { yield return null; }

		SendLeanPlumSegmentDataTrack_Process();
	}

	private void SendLeanPlumSegmentDataTrack_Process()
	{
		// create the required params for tracking offers
		Dictionary<string, object> param = new Dictionary<string, object>();

		// Add the device token
		param["device_token"] = DeviceToken;

		// Add the arrays of offers they qualify for (up to 8 slots)
		int i = 0;
		// Each offer variable becomes a numbered pair starting from 1: offer_segment_N holds its
		// offer IDs joined with ',', and variable_N holds the variable name.
		foreach (var kvp in DetachedSingleton<GameSegmentationManager>.Instance.Offers)
		{
			string variableName = kvp.Key;
			SegmentationOfferData[] offeringList = kvp.Value;

			string[] offerIds = Array.ConvertAll(offeringList, o => o.offerId);
			string offersStr = string.Join(",", offerIds);

			param["offer_segment_" + (i+1).ToString()] = offersStr;
			param["variable_" + (i+1).ToString()] = variableName;

			++i;
		}

		// Send the custom event track
		LORNETIASingleton<LORNETIASegmentationManager>.Instance.TrackCustomEvent("offer_segments", param);
	}

	#endregion
}
