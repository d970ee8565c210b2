/*
 * Reports battle actions to the server and reacts to its replies. UseConsumable calls its callback
 * at once while the tutorial is unfinished. Otherwise it sends a request and calls the callback
 * only on a non-negative error code. OnMatchOver gathers each wrestler's HP loss and damage, the
 * event kind, quest, league and book IDs, and opponent health, then posts one end-match request.
 * Tutorial battles get local rewards instead and send nothing. In each request, the
 * BlockTillMessage handler is registered before Execute is called.
 */
using AOT;
using MisaFen;
using System;
using System.Collections.Generic;
using Multiplayer;
using UnityEngine;

public class BattleServerController
{
	public static void UseConsumable(string consumable_id, Action<string> successCallback)
	{
		if (!Singleton<TutorialController>.Instance.IsFTUEComplete())
		{
			successCallback(consumable_id);
			return;
		}
		TFServerOp useConsumableReq = Multiplayer.Multiplayer.UseConsumable(Singleton<SessionManager>.Instance.theSession, consumable_id, null);
		// The handler returns true on both paths. A negative error code skips both the analytics
		// event and successCallback.
		Singleton<ICMultiplayer>.Instance.BlockTillMessage(3200, delegate (int messageType)
	  {
		  ICMessageResponse messageResponse = Singleton<ICMultiplayer>.Instance.GetMessageResponse(messageType);
		  if (messageResponse.errorCode < 0)
		  {
			  return true;
		  }
		  WPAnalyticsManager.Instance.TrackBattleAction("use consumable");
		  successCallback(consumable_id);
		  return true;
	  }, useConsumableReq);
		useConsumableReq.Execute();
	}
  
  public static void OnMatchOver(bool win)
  {
    string event_name = null;
    string quest_id = "Unknown";
    string league_id = "Default";
    string book_id = "Default";
    int solosUsed = 0;
    int duosUsed = 0;
    
    // The star count indexes the four-entry table, so it must be 0 to 3. For example, 2 stars
    // picks TwoLootDropReq.
    int starCount = RewardManager.GetStarCount(win);

    int[] lootDropReqs = new int[]
    {
        0,
        MiscParams.OneLootDropReq,
        MiscParams.TwoLootDropReq,
        MiscParams.ThreeLootDropReq
    };
    int lootDropReq = lootDropReqs[starCount];

    int teamTPBefore = PlayerInfoScript.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(true);
    int teamTPAfter = PlayerInfoScript.Instance.SaveData.ResourcesData.GetTotalTalentOfWrestlersOnTeam(false);
    int questDifficulty = Singleton<PlayerInfoScript>.Instance.StateData.GetCurrentQuestDifficulty();
    bool isTutorialBattle = false;
    float[] opponentHPs = new float[0];
    string[] wrestlerIDs = new string[0];

    List<string> wrestlerIDList = new List<string>();
    List<int> hpLostList = new List<int>();
	Dictionary<string, int> wrestlerDMGs = new Dictionary<string, int>();
	// Players are walked from last to first. Survivors are inserted at the front and knocked-out
	// players appended, so survivors end up in team order followed by knocked-out players in
	// reverse order. For example, with A alive, B out and C alive, the result is [A, C, B].
	for (int i = WPGame.Instance.UserPlayers.Length - 1; i >= 0; i--)
    {
      PlayerState player = WPGame.Instance.UserPlayers[i];
      WrestlerItem wrestlerItem = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler(player.Wrestler.Form.ID);
      if (wrestlerItem != null)
      {
        int hpLost = 0;

        // A knocked-out wrestler loses all the HP it started the match with.
        if (player.HP <= 0)
        {
          hpLost = (int)player.MatchStartHP;
        }
        else
        {
          // Example: HP 40 plus regen 10 gives 50 of MaxHP 100, or 0.5. Applied to a Wrestler.HP
          // of 120, that rounds up to 60. With a start HP of 80, the loss is 20. If HP_BASE is
          // 100, the factor is 100/120, and truncation gives 16.
          int hp = (int)player.HP + BoostController.Instance.GetHealthRegen(player);
          int startHp = (int)player.MatchStartHP;
          float hpPercent = (float)hp / (float)player.MaxHP;
          int currentHp = Mathf.CeilToInt(player.Wrestler.HP * hpPercent);
          hpLost = startHp - currentHp;

          if (player.Wrestler.HP != player.Wrestler.HP_BASE)
          {
            float factor = (float)player.Wrestler.HP_BASE / (float)player.Wrestler.HP;
            hpLost = (int)(hpLost * factor);
          }
        }

        // Regen can push the current HP above the start HP, which would give a negative loss, so
        // it is clamped to 0. During the tutorial, the loss is always 0.
        if (hpLost < 0)
        {
          hpLost = 0;
        }
        if (!Singleton<TutorialController>.Instance.IsFTUEComplete())
        {
          hpLost = 0;
        }

        if (player.HP <= 0)
        {
          wrestlerIDList.Add(wrestlerItem.Form.ID);
          hpLostList.Add(hpLost);
        }
        else
        {
          wrestlerIDList.Insert(0, wrestlerItem.Form.ID);
          hpLostList.Insert(0, hpLost);
        }
            // Dictionary.Add throws on a duplicate key, so two user players sharing a Form.ID
            // would throw here.
            wrestlerDMGs.Add(wrestlerItem.Form.ID, (int)player.totalDamageDealt);
      }
    }

    // "pvp" and "ff" leave quest_id as "Unknown". Only the "pve" branch, which requires the
    // tutorial to be complete, fills in quest, league and book. Every other case is treated as a
    // tutorial battle.
    if (PlayerInfoScript.Instance.StateData.IsPVP)
    {
      event_name = "pvp";
    }
    else if (PlayerInfoScript.Instance.StateData.IsFactionFeud)
    {
      event_name = "ff";
      opponentHPs = new float[WPGame.Instance.OpponentPlayers.Length];
      wrestlerIDs = new string[WPGame.Instance.OpponentPlayers.Length];
      for (int i = 0; i < opponentHPs.Length; i++)
      {
        // Health is sent as a fraction of max, for example 30 of 120 gives 0.25.
        opponentHPs[i] = WPGame.Instance.OpponentPlayers[i].HP / (float)WPGame.Instance.OpponentPlayers[i].MaxHP;
        wrestlerIDs[i] = WPGame.Instance.OpponentPlayers[i].Wrestler.Form.ID;
      }
    }
    else if (!PlayerInfoScript.Instance.StateData.IsPVP && Singleton<TutorialController>.Instance.IsFTUEComplete())
    {
      QuestData currentQuest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
      event_name = "pve";
      quest_id = currentQuest.ID;
      if (currentQuest.League != null)
      {
        league_id = currentQuest.League.ID;
        if (!string.IsNullOrEmpty(currentQuest.League.BookID))
        {
          book_id = currentQuest.League.BookID;
        }
      }
    }
    else
    {
      isTutorialBattle = true;
    }

    // Runs before the tutorial early return, so both paths start the post-match flow.
    PostMatchUtils.StartPostMatch(win);

    if (isTutorialBattle)
    {
      // Tutorial battles send no end-match request, so the result is marked as received here.
      RewardManager.TutorialPVERewards(PlayerInfoScript.Instance.StateData.CurrentActiveQuest.ID);
      PostMatchUtils.resultReceived = true;
      return;
    }

    LeagueData league = PlayerInfoScript.Instance.StateData.CurrentActiveQuestLeague;
    // The active quest's league, when present, overrides the league ID chosen above.
    league_id = (league == null) ? league_id : league.ID;

    Singleton<ICWaitIndicator>.Instance.ClearColorBG = true;

    // In fight-card mode, the opponent arrays, including any filled by the "ff" branch, are
    // replaced by fight-card health for each wave and slot, in wave order and then slot order.
    if (WPGame.Instance.fightCardMode)
    {
      List<float> opponentHPList = new List<float>();
      List<string> wrestlerIDList2 = new List<string>();

      FightCard fightCardOfLeagueID = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(league_id);
      
      QuestData currentActiveQuest = PlayerInfoScript.Instance.StateData.CurrentActiveQuest;
      for (int wave = 0; wave < currentActiveQuest.Waves.Count; wave++)
      {
        WaveData w = currentActiveQuest.Waves[wave];
        for (int slot = 0; slot < w.LoadoutCount; slot++)
        {
          opponentHPList.Add(fightCardOfLeagueID.GetOpponentHealthPercentageRemaining(currentActiveQuest.ID, wave, slot));
          wrestlerIDList2.Add(w.Loadouts[slot].WrestlerID);
        }
      }
      opponentHPs = opponentHPList.ToArray();
      wrestlerIDs = wrestlerIDList2.ToArray();

      // On a win, the victory is recorded locally with the non-null opponents before the server
      // request is sent.
      if (win)
      {
        List<WrestlerItem> opponentWrestlers = new List<WrestlerItem>();
        for (int i = 0; i < WPGame.Instance.OpponentPlayers.Length; i++)
        {
          PlayerState opp = WPGame.Instance.OpponentPlayers[i];
          if (opp != null)
          {
            opponentWrestlers.Add(opp.Wrestler);
          }
        }
        Singleton<FightCardManager>.Instance.RecordPlayerVictory(league_id, quest_id, opponentWrestlers);
      }
    }

    // Only team 0's counts are sent. solosUsed and duosUsed stay 0.
    int playerFourTimeSolosUsed = (int)WPGame.Instance.Teams[0].fourMatchCount;
    int playerFiveTimeSolosUsed = (int)WPGame.Instance.Teams[0].fiveMatchCount;
    string storedBattleID = WPAnalyticsManager.Instance.GetStoredBattleID();
    TFServerOp endMatchCReq = Multiplayer.Multiplayer.EndMatch(Singleton<SessionManager>.Instance.theSession, event_name, book_id, league_id, quest_id, win, lootDropReq, playerFourTimeSolosUsed, playerFiveTimeSolosUsed, wrestlerIDList.ToArray(), hpLostList.ToArray(), starCount, solosUsed, duosUsed, teamTPBefore, teamTPAfter, questDifficulty, opponentHPs, wrestlerIDs, storedBattleID, wrestlerDMGs, null);
	// On a negative error code, a popup offers RETURN to the main menu. On success in fight-card
	// mode, PVE progress is fetched again unless this match was a win on the league's last quest.
	Singleton<ICMultiplayer>.Instance.BlockTillMessage(8001, (int messageType) => {
			ICMessageResponse messageResponse = Singleton<ICMultiplayer>.Instance.GetMessageResponse(messageType);
			if (messageResponse.errorCode < 0)
			{
				Singleton<SimplePopupController>.Instance.ShowMessage("MATCH END ERROR", PVEPrepScreenController.MatchStartError(messageResponse.errorCode, book_id, questDifficulty, league_id, quest_id), new SimplePopupController.PopupButtonCallback(MatchEndErrorHandler), "RETURN", SimplePopupController.PopupPriority.ServerError, false, false, null);
				return true;
			}
			if (WPGame.Instance.fightCardMode)
			{
				FightCard fightCard = Singleton<FightCardManager>.Instance.GetFightCardOfLeagueID(league_id);
				int lastQuestIndex = fightCard.League.Quests.Count - 1;
				bool wonLastQuest = quest_id == fightCard.League.Quests[lastQuestIndex].ID && win != false;
				if (!wonLastQuest)
				{
					TFServerOp getPVEProgReq = Multiplayer.Multiplayer.GetPVEProgress(Singleton<SessionManager>.Instance.theSession, null);
					// Waits on the progress request.
					Singleton<ICMultiplayer>.Instance.BlockTillMessage(3150, null, getPVEProgReq);
					getPVEProgReq.Execute();
				}
			}
			return true;
		}, endMatchCReq);
		
    endMatchCReq.Execute();
  }

  private static void MatchEndErrorHandler()
  {
    // The return location is set before the fade so the front-end load that follows the fade lands
    // on the main menu.
    LORNETIASingleton<SceneFlowManager>.Instance.SetReturnLocation(SceneFlowManager.ReturnLocation.MainMenu);
    ScreenFadeController screenFadeController = Singleton<ScreenFadeController>.Instance;
	screenFadeController.ShowBlackFade(PostMatchUtils.LoadFrontEndSceneAfterFade, false);
  }
}
