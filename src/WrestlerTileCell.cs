using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BestHTTP.JSON;
using JsonFx.Json;
using TMPro;
using MisaFen;

using BoostList = System.Collections.Generic.List<BoostData>;
using BoostApplication = System.Collections.Generic.List<FactionItem>;
using BoostMatrix = System.Collections.Generic.Dictionary<BoostEnum, BestHTTP.JSON.Json>;

/// <summary>
/// Wrestler tile cell.
/// </summary>
public class WrestlerTileCell : ScrollerDataBase
{
	/// <summary>
	/// Wrestler shown by this scroller cell.
	/// </summary>
	public WrestlerItem wrester;

	/// <summary>
	/// The gacha ID to jump.
	/// </summary>
	public string GachaIDToJump = string.Empty;
}
