using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The PVP opponent list ("frontEnd_pvp_offensive"): one tile for each opponent that the hub
/// found; choosing one sets it as the PVP opponent and opens the pre-match.
/// </summary>
public class PVPOffensiveSSController : UIScreen
{
	public const string prefabName = "frontEnd_pvp_offensive";

	public GameObject OpponentTilePrefab;
	public Transform OpponentTileParent;
	public GameObject SSInfoPanel;

	public WPOpponentData selectedOpponent { get; private set; }

	public List<PVPOpponentMatchTileScript> OpponentTiles = new List<PVPOpponentMatchTileScript>();

	List<WPOpponentData> mOpponents = new List<WPOpponentData>();

	public List<WPOpponentData> Opponents
	{
		get
		{
			return mOpponents;
		}
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		List<WPOpponentData> found = Singleton<PVPHubController>.Instance.RequestedOpponents;
		mOpponents = found == null ? new List<WPOpponentData>() : new List<WPOpponentData>(found);
		selectedOpponent = mOpponents.Count > 0 ? mOpponents[0] : null;
		if (OpponentTilePrefab != null && OpponentTileParent != null)
		{
			OpponentTileParent.DestroyAllChildren();
			OpponentTiles.Clear();
			foreach (WPOpponentData opponent in mOpponents)
			{
				PVPOpponentMatchTileScript tile = OpponentTileParent.InstantiateAsChild(OpponentTilePrefab).GetComponent<PVPOpponentMatchTileScript>();
				if (tile != null)
				{
					tile.Populate(opponent, false);
					OpponentTiles.Add(tile);
				}
			}
		}
		return base.PushRoutine(info);
	}

	public void SelectOpponent(int index)
	{
		if (index >= 0 && index < mOpponents.Count)
		{
			selectedOpponent = mOpponents[index];
		}
	}

	/// <summary>
	/// Shows or hides the info panel of the selected opponent's superstars.
	/// </summary>
	public void ShowSSInfo(int slot, bool show)
	{
		if (SSInfoPanel != null)
		{
			SSInfoPanel.SetActive(show && selectedOpponent != null);
		}
	}

	/// <summary>
	/// Fights the selected opponent.
	/// </summary>
	public void OnClickFight()
	{
		if (selectedOpponent == null)
		{
			return;
		}
		PVPHubController hub = Singleton<PVPHubController>.Instance;
		hub.SelectedOpponent = selectedOpponent;
		GameStateData state = Singleton<PlayerInfoScript>.Instance.StateData;
		state.PVPOpponent = selectedOpponent;
		state.RevengeEntry = null;
		PreMatchController.OpenPvpPrematch(PreMatchController.PVPMode.Normal);
	}
}
