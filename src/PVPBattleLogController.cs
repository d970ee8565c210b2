/*
 * Shows the player's PVP battle log as a scrollable list with a defence tab and an offence tab.
 * Pushing the screen or switching tabs calls Populate, which rebuilds the filtered cell list from
 * the battle log on the PVPHubController singleton, gives it to the scroller and shows or hides
 * the empty-list object. The scroller calls PopulateBattleLogEntryTile back for each cell it
 * fills, and that method passes the entry to the tile's PVPBattleLogTileScript. A tab switch plays
 * the hide tween first and populates in its callback; ListHidden records the hiding so that
 * Populate then plays the show tween.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using MisaFen;

public class PVPBattleLogTileCell : ScrollerDataBase
{
    public WPBattleLogEntry Entry;
}

public class PVPBattleLogController : UIScreen {

    public enum BattleLogCurTab
    {
        Off = 0,
        Def = 1
    }

    public UITweenController ShowTween;
    public UITweenController HideTween;
    public UITweenController HideList;
    public UITweenController ShowList;
    public GameObject EmptyListObject;
    public ScrollerController Scroller;

    private List<PVPBattleLogTileCell> mEntryCellList = new List<PVPBattleLogTileCell>();
    private bool ListHidden;

    /// <summary>
    /// Starts on the defence tab, so the first Populate lists only entries where the player
    /// defended.
    /// </summary>
    private BattleLogCurTab CurrentTab = BattleLogCurTab.Def;

    #region UIScreen

    public override void Setup()
    {
    }

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
    {
        if (info != null)
        {
            if (info.KeyExists("debugTest"))
            {
            }
            Populate();
        }
        else
        {
            Populate();
        }
        return base.PushRoutine(info);
    }

    /// <summary>
    /// Keeps only entries whose defender flag matches the current tab: true goes to Def and false
    /// to Off. If the hub's entries are null it returns before clearing, so the previous list stays
    /// in place.
    /// </summary>
    private void SortEntries()
    {
        if (MisaFen.Singleton<PVPHubController>.Instance.BattleLog.Entries == null) return;

        mEntryCellList.Clear();
        foreach (var entry in MisaFen.Singleton<PVPHubController>.Instance.BattleLog.Entries)
        {
            PVPBattleLogTileCell data = new PVPBattleLogTileCell();
            data.Entry = entry;
            data.DataPopulateCallback = PopulateBattleLogEntryTile;
            if (data.Entry.defender && CurrentTab == BattleLogCurTab.Def)
            {
                mEntryCellList.Add(data);
            }
            else if (!data.Entry.defender && CurrentTab == BattleLogCurTab.Off)
            {
                mEntryCellList.Add(data);
            }
        }
    }

    private void Populate()
    {
        SortEntries();
        Scroller.SetData(mEntryCellList.ToArray());
        Scroller.Reset();
        if (EmptyListObject != null)
        {
            EmptyListObject.SetActive(mEntryCellList.Count == 0);
        }
        if (ListHidden)
        {
            ListHidden = false;
            ShowList.Play();
        }
    }

    public void PopulateBattleLogEntryTile(EnhancedScrollerCellView _cellview, ScrollerDataBase _data, GameObject _go)
    {
        PVPBattleLogTileCell battleLogInfoData = _data as PVPBattleLogTileCell;
        if (_go != null)
        {
            PVPBattleLogTileScript battleLogInfo = _go.GetComponent<PVPBattleLogTileScript>();
            battleLogInfo.Populate(battleLogInfoData.Entry);
        }
    }

    #endregion

    #region UIInput

    public void OnClickBack()
    {
        CloseScreen();
    }

    public void OnClickOffTab()
    {
        // Tapping the tab that is already active does nothing, so no hide and show cycle runs.
        if(CurrentTab == BattleLogCurTab.Off)
        {
            return;
        }

        CurrentTab = BattleLogCurTab.Off;
        // The list is rebuilt in the hide tween's callback, and ListHidden is set so that Populate
        // plays ShowList when it runs.
        HideList.PlayWithCallback(Populate, true);
        ListHidden = true;
    }
    public void OnClickDefTab()
    {
        if (CurrentTab == BattleLogCurTab.Def)
        {
            return;
        }

        CurrentTab = BattleLogCurTab.Def;
        HideList.PlayWithCallback(Populate, true);
        ListHidden = true;
    }

    #endregion
}
