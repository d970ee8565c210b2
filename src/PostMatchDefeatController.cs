/*
 * Runs the post-match defeat screen. StartPostMatch queues it on the UI manager. PushRoutine reads
 * the PVP and faction-feud flags and calls Populate, which fills the background, titles and
 * wrestler tiles and starts DefeatSequence. The sequence locks input and plays the reveal tweens
 * in a timed order, then waits for PostMatchUtils.resultReceived. After that it adds PVP stat-loss
 * tiles or faction-feud war-score rewards, checks the tutorial trigger, shows the buttons and
 * unlocks input. Each button handler leaves through PostMatchUtils.Exit with a return location.
 */
using DG.Tweening;
using MisaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchDefeatController : PostMatchUIScreen
{
	/// <summary>
	/// Used both as the key for queuing this screen and as the tutorial trigger checked at the end
	/// of the sequence.
	/// </summary>
	public const string prefabName = "battle_postmatch_defeat";

	#region Serializable Variables
	[Header("Background")]
	[SerializeField] private Image ODLBackground;

	[Header("Node Info")]
	[SerializeField] private LORNETIATextMeshProUGUI val_NodeTitle;
	[SerializeField] private LORNETIATextMeshProUGUI val_NodeSubTitle;

	[Header("Character Info")]
	[SerializeField] private GameObject character_Prefab;
	[SerializeField] private GameObject character_Grid;
	[SerializeField] private LORNETIATextMeshProUGUI val_DefeatTitle;
	[SerializeField] private LORNETIATextMeshProUGUI val_DefeatMessage;

	[Header("Stat Loss")]
	[SerializeField] private LORNETIATextMeshProUGUI val_StatLossTitle;
	[SerializeField] private GameObject statLoss_Prefab;
	[SerializeField] private GameObject statLoss_Grid;

	[Header("WarScore")]
	[SerializeField] private GameObject warscoreRewards_Root;
	/// <summary>
	/// Created lazily in PopulateWarScoreRewards and kept, so a later call reuses it instead of
	/// building another.
	/// </summary>
	private PostMatchWarScoreRewardsScript warsScoreRewards;

	[Header("Tweens")]
	[SerializeField] private UITweenController ResetTween;
	[SerializeField] private UITweenController ShowBackgroundTween;
	[SerializeField] private UITweenController ShowNodeInfoTween;
	[SerializeField] private UITweenController ShowCharactersTween;
	[SerializeField] private UITweenController ShowStatLossTween;
	[SerializeField] private UITweenController ShowWarScoreRewardsTween;
	[SerializeField] private UITweenController ShowButtonsTween;
	#endregion

	/// <summary>
	/// Filled by PopulateCharacters; DefeatSequence plays each tile's reveal tween in list order.
	/// </summary>
	private List<PostMatchDefeatCharacterTileScript> charTiles;
	private bool isModePVP;
	private bool isModeFF;

    /// <summary>
    /// Set when the sequence starts and not cleared afterwards, so a later Populate call refills
    /// the screen but does not start the sequence again.
    /// </summary>
    Coroutine defeatSequenceCo;

	#region PostMatchUIScreen Inherits
	public static void StartPostMatch()
	{
		UIScreen.ScreenInfo screenInfo = new UIScreen.ScreenInfo();
		Singleton<UIManager>.Instance.QueuePush(PostMatchDefeatController.prefabName, screenInfo);
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		// The mode flags are read before Populate starts DefeatSequence, which branches on them
		// after the server result arrives.
		isModePVP = Singleton<PlayerInfoScript>.Instance.StateData.IsPVP;
		isModeFF = Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud;

        Populate();
        return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		return base.PopRoutine();
	}

	public override void OnFocus()
	{
		base.OnFocus();
	}

	public override void OnLostFocus()
	{
		base.OnLostFocus();
	}
	#endregion


    public void Populate()
    {
	    // Populate the screen...
	    InitializeScreen();

	    // Start the defeat sequence...
	    if(defeatSequenceCo == null)
	    {
		    StartDefeatSequence();
	    }
    }


	public void OnTapExit() 
	{
		PostMatchUtils.Exit(SceneFlowManager.ReturnLocation.NotSet);
	}
	
	public void OnTapTryAgain()
	{
		// The retry flag is set only for plain PVE matches, not PVP, fight-card or faction-feud
		// ones; every case then exits the same way.
		if ( !Singleton<PlayerInfoScript>.Instance.StateData.IsPVP && 
			 !Singleton<PlayerInfoScript>.Instance.StateData.IsFightCard &&
			 !Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud)
		{
			Singleton<PlayerInfoScript>.Instance.StateData.IsPVERetry = true;
		}

		PostMatchUtils.Exit(SceneFlowManager.ReturnLocation.NotSet);
	}
	
	public void OnTapManageTeam()
	{
		PostMatchUtils.Exit(SceneFlowManager.ReturnLocation.Roster);
	}



	private void StartDefeatSequence()
	{
		if(defeatSequenceCo != null)
		{
			StopCoroutine(defeatSequenceCo);
		}

		defeatSequenceCo = StartCoroutine(DefeatSequence());
	}


    private void InitializeScreen()
    {
		// Background...
		LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Backgrounds/BG_PostMatchDefeat", ODLBackground);

		// Node Info...
		PostMatchUtils.GetTitles(val_NodeTitle, val_NodeSubTitle);

		// Character Info...
		val_DefeatTitle.text = LORNETIALocalization.Get("!!LOST_BATTLE");
		val_DefeatMessage.text = LORNETIALocalization.Get("!!MATCH_DEFEAT_DESC");
		PopulateCharacters();
    }


	private void PopulateCharacters()
	{
		charTiles = new List<PostMatchDefeatCharacterTileScript>();
		// One tile is made for each user player that has a wrestler. A tile without the tile
		// component is still instantiated but is not added to charTiles, so it never gets a reveal
		// tween.
		foreach(PlayerState _player in Singleton<WPGame>.Instance.UserPlayers)
		{
			if(_player != null && _player.Wrestler != null)
			{
				GameObject go = character_Grid.InstantiateAsChild(character_Prefab);
				if(go != null)
				{	
					PostMatchDefeatCharacterTileScript tile = go.GetComponent<PostMatchDefeatCharacterTileScript>();
					if(tile != null)
					{
						tile.Populate(_player.Wrestler);
						charTiles.Add(tile);
					}
				}
			}
		}
	}


	private void PopulatePVPStatLoss()
	{
		val_StatLossTitle.text = LORNETIALocalization.Get("!!LOST_PVP_PRIZE_PROGRESS");

		// The base quest rewards are listed as the progress lost in PVP.
		var statLossRewards = RewardManager.mQuestRewards.GetBaseRewardsOnly();
		foreach(var statLoss in statLossRewards)
		{
			GameObject go = statLoss_Grid.InstantiateAsChild(statLoss_Prefab);
			if(go != null)
			{	
				PostMatchDefeatStatLossTileScript tile = go.GetComponent<PostMatchDefeatStatLossTileScript>();
				if(tile != null)
				{
					tile.Populate(statLoss);
				}
			}
		}
	}

	private IEnumerator DefeatSequence()
	{
		// Input stays locked for the whole reveal and is unlocked only after the buttons are
		// shown.
		InputLock.Lock();
		ResetTween.Play();
		// Waiting for the reset tween to finish lets the show tweens start from the reset layout.
		while(ResetTween.AnyTweenPlaying() == true)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);

		ShowBackgroundTween.Play();
		yield return new WaitForSeconds(0.25f);

		ShowNodeInfoTween.Play();
		yield return new WaitForSeconds(0.1f);

		ShowCharactersTween.Play();
		yield return new WaitForSeconds(0.25f);

		// Tiles reveal 0.1 s apart; three tiles take 0.3 s before the following 0.25 s pause.
		for(int charIdx = 0; charIdx < charTiles.Count; charIdx++)
		{
			charTiles[charIdx].RevealDefeatTween.Play();
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.25f);

		// Wait for the result from the server...
		while(PostMatchUtils.resultReceived == false)
		{
			yield return null;
		}
		

		// PVP without faction feud shows stat loss, any faction-feud match shows war score, and
		// other modes show neither panel.
		if(isModePVP == true && isModeFF == false)
		{
			PopulatePVPStatLoss();
			ShowStatLossTween.Play();
			yield return new WaitForSeconds(0.25f);
		}
		else if(isModeFF == true)
		{
			PopulateWarScoreRewards();
			ShowWarScoreRewardsTween.Play();
			yield return new WaitForSeconds(0.25f);
			if(warsScoreRewards != null)
			{
				// Yielding the reveal enumerator runs it as a nested coroutine, so the buttons
				// wait until the war-score reveal ends.
				yield return warsScoreRewards.RevealSequence();
			}
		}


		Singleton<TutorialModuleController>.Instance.CheckTrigger(prefabName);

		ShowButtonsTween.Play();
		InputLock.Unlock();
		yield break;
	}

	private void PopulateWarScoreRewards()
	{
		// Checks the live faction-feud flag rather than isModeFF, and builds the rewards panel
		// only once.
		if(Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud && warsScoreRewards == null)
		{
			warsScoreRewards = PostMatchWarScoreRewardsScript.CreatePostMatchWarScoreRewards(warscoreRewards_Root.transform);
			if(warsScoreRewards != null)
			{
				warsScoreRewards.Populate(PostMatchUtils.matchWarScore, PostMatchUtils.scoreBreakdown);
			}
		}
	}
}
