using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// A fight card's tile in the PVE list: its name, time left and whether the player joined. A tap
/// opens the card's map when joined, else the fight club screen to build a lineup. When the card's
/// time runs out, endCallback is called.
/// </summary>
public class FightCardSelectTile : ModeSelectPVETile
{
	public LORNETIATextMeshProUGUI nameText;
	public LORNETIATextMeshProUGUI timerText;
	public GameObject joinedGroup;

	public event Action<FightCardSelectTile> endCallback;

	public FightCard currentFightCard { get; private set; }

	bool mEnded;

	public void Populate(FightCard card)
	{
		currentFightCard = card;
		mEnded = false;
		if (nameText != null && card.League != null)
		{
			nameText.text = LORNETIALocalization.Get(card.League.Name);
		}
		if (joinedGroup != null)
		{
			joinedGroup.SetActive(card.IsJoined);
		}
		UpdateTimer();
	}

	void Update()
	{
		UpdateTimer();
	}

	void UpdateTimer()
	{
		if (currentFightCard == null || mEnded)
		{
			return;
		}
		uint timeLeft = currentFightCard.GetTimeRemaining();
		if (timerText != null)
		{
			timerText.text = PlayerInfoScript.BuildSeasonDaysString((int)timeLeft);
		}
		if (timeLeft == 0 && currentFightCard.League != null && currentFightCard.League.EndTime != DateTime.MinValue)
		{
			mEnded = true;
			if (endCallback != null)
			{
				endCallback(this);
			}
		}
	}

	public void OnClick()
	{
		if (currentFightCard == null || currentFightCard.JoinPending)
		{
			return;
		}
		if (currentFightCard.IsJoined)
		{
			ModeSelectPVEController.ProceedToCylinderMap(currentFightCard.League, MenuType.PVECylinderMap, currentFightCard.difficulty, false);
		}
		else
		{
			UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
			info.Add(FightClubController.INFO_FIGHT_CARD, currentFightCard);
			Singleton<UIManager>.Instance.QueuePush(FightClubController.prefabName, info);
		}
		OnClicked();
	}
}
