/*
 * Aggregates a player's save into five sections, each created empty by the constructor so that the
 * loaders always have an object to fill. LoadFromDict reads each section from its own named
 * sub-dictionary. LoadFromDict_New instead hands the whole dictionary to the player data and sets
 * only the weapon inventory space on the resources.
 */
using System;
using System.Collections.Generic;
using MisaFen;

[Serializable]
public class PlayerSaveData
{
	public const int PLAYERINFO_VERSION = 1;

	public int version;
	public WPPlayerData PlayerData;
	public WPResourceData ResourcesData;
	public WPTournamentData TournamentData;
	public WPMultiplayerData MultiplayerData;
	public WPPVEProgressionData PVEProgressionData;

	public PlayerSaveData()
	{
		PlayerData = new WPPlayerData();
		ResourcesData = new WPResourceData();
		TournamentData = new WPTournamentData();
		MultiplayerData = new WPMultiplayerData();
        PVEProgressionData = new WPPVEProgressionData();
	}

    public void LoadFromDict(Dictionary<string, object> dict)
    {
		// Each section is read under its own key; the key "ResourceData" feeds the field named
		// ResourcesData.
		Dictionary<string, object> _playerDataDict = TFUtils.LoadDict(dict, "PlayerData");
		PlayerData.LoadFromDict(_playerDataDict);

		Dictionary<string, object> _resourceDataDict = TFUtils.LoadDict(dict, "ResourceData");
		ResourcesData.LoadFromDict(_resourceDataDict);

		Dictionary<string, object> _tournamentDataDict = TFUtils.LoadDict(dict, "TournamentData");
		TournamentData.LoadFromDict(_tournamentDataDict);

		Dictionary<string, object> _multiplayerDataDict = TFUtils.LoadDict(dict, "MultiplayerData");
		MultiplayerData.LoadFromDict(_multiplayerDataDict);

		Dictionary<string, object> _pveDataDict = TFUtils.LoadDict(dict, "PVEProgressionData");
		PVEProgressionData.LoadFromDict(_pveDataDict);
    }

    public void LoadFromDict_New(Dictionary<string, object> dict)
    {
        // Only PlayerData and the weapon inventory space are filled by this path; the other
        // sections keep what they already hold.
        PlayerData.LoadFromDict_New(dict);

        // The manager's default limit is passed to LoadInt as the value to use when the key is
        // absent.
        int weapon_cache = TFUtils.LoadInt(dict, "WeaponInventorySpace", WeaponCacheLimitDataManager.Instance.GetDefaultLimit());
        ResourcesData.WeaponInventorySpace = weapon_cache;
    }
}
