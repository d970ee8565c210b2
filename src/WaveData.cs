/*
 * Holds one quest wave: its loadouts, a background ID, and the narrative keys shown before and
 * after the wave.
 */
using MisaFen;
using System.Collections.Generic;
using UnityEngine;

public class WaveData
{
    private List<QuestLoadoutData> _loadouts;
    public string BackgroundID = string.Empty;
    public string PreWaveNarrative = string.Empty;
    public string PostWaveNarrative = string.Empty;

    public WaveData()
    {
        _loadouts = new List<QuestLoadoutData>();
    }

    /// <summary>
    /// Returns the live list created in the constructor, so changes made through it show up in
    /// LoadoutCount.
    /// </summary>
    public List<QuestLoadoutData> Loadouts
    {
        get
        {
            return _loadouts;
        }
    }

    public int LoadoutCount
    {
        get
        {
            return _loadouts.Count;
        }
    }
}
