/*
 * Holds a titled group of BoostData entries and the WrestlerItem characters linked to them. Both
 * lists start empty rather than null, so callers can add to them directly.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using BestHTTP.JSON;
using TMPro;

using JsonFx.Json;
using MisaFen;

using BoostList = System.Collections.Generic.List<BoostData>;
using BoostApplication = System.Collections.Generic.List<FactionItem>;
using BoostMatrix = System.Collections.Generic.Dictionary<BoostEnum,BestHTTP.JSON.Json>;

public class BoostGroup
{
    public string Title;
    public List<BoostData> Boosts = new List<BoostData>();
    public List<WrestlerItem> Characters = new List<WrestlerItem>();
}
