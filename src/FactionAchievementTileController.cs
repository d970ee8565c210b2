/*
 * Fills one faction chat tile from the tile's data. PopulateImpl picks a filler by entry type, and
 * UpdateImpl later refreshes only the timestamp. Milestone entries build their text by replacing
 * placeholders in a localized template, then show either a wrestler portrait or a milestone icon.
 * Feud entries copy the supplied text and hide both images. Trainer build entries copy the text
 * and show the portrait of the entry's wrestler.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using InputUtils;

public class FactionAchievementTileController : FactionMessageTileControllerBase
{
  // Shared
  [Header("Shared")]
  [SerializeField] LORNETIATextMeshProUGUI userName;
  [SerializeField] LORNETIATextMeshProUGUI timeStamp;
  [SerializeField] LORNETIATextMeshProUGUI message;
  [Header("Milestone")]
  [SerializeField] Image msSSImage;
  [SerializeField] Image msIcon;

  /// <summary>
  /// Runs on refresh; only the relative time changes between refreshes, so only that label is
  /// rewritten.
  /// </summary>
  protected override void UpdateImpl()
  {
    timeStamp.text = data.timeAgo;
  }

  protected override void PopulateImpl()
  {
    // Entry types not listed here leave the tile's labels and images as they were.
    switch (data.type)
    {
      case ChatEntryInfo.EType.MileStone_RosterSize:
      case ChatEntryInfo.EType.MileStone_PVE:
      case ChatEntryInfo.EType.MileStone_FC:
        PopulateMileStone(data);
        break;
      case ChatEntryInfo.EType.FactionFeud_Chat:
      case ChatEntryInfo.EType.FactionFeud_Starting:
      case ChatEntryInfo.EType.FactionFeud_Started:
      case ChatEntryInfo.EType.FactionFeud_BrawlSummary:
      case ChatEntryInfo.EType.FactionFeud_Ending:
      case ChatEntryInfo.EType.FactionFeud_Ended:
        PopulateFactionFeud(data);
        break;
      case ChatEntryInfo.EType.TrainerBuilds_v2:
        PopulateTrainerBuilds(data); break;
    }
  }

  void PopulateMileStone(FactionMessageTileData data)
  {
    userName.text = data.username;

    // Tiles without a portrait image stop here, after the user name, so their message text is not
    // set either.
    if (msSSImage == null)
      return;

    // Clearing the icon first keeps a reused tile from showing the previous entry's icon.
    msIcon.sprite = null;
    MileStoneChatEntry chatEntry = null;
    // ssID stays empty for roster-size milestones, so the portrait step below leaves the portrait
    // hidden for them.
    string ssID = string.Empty;
    string msg = string.Empty;
    
    switch (data.type)
    {
      case ChatEntryInfo.EType.MileStone_RosterSize:
        chatEntry = data.chatInfo as MileStoneChatEntry;
        // The icon starts hidden and is shown only when the shared sprite holder returns a sprite
        // for the entry's TextureName.
        msIcon.gameObject.SetActive(false);

        if (chatEntry != null)
        {
          Sprite spr = SharedSpritesHolder.Instance.GetFactionMileStoneSprite(chatEntry.TextureName);
          if (spr != null)
          {
            msIcon.gameObject.SetActive(true);
            msIcon.sprite = spr;
          }
        }

        msSSImage.gameObject.SetActive(false);

        msg = chatEntry.Message.Get();
        msg = msg.Replace("<player_name>", chatEntry.UserName);
        msg = msg.Replace("<size>", chatEntry.RosterSize.ToString());
        break;
      case ChatEntryInfo.EType.MileStone_PVE:
        chatEntry = data.chatInfo as MileStoneChatEntry;
        if (chatEntry != null)
        {
          ssID = chatEntry.SSID;
        }

        msg = chatEntry.Message.Get();

        // For example, boss ids that resolve to A and B with level name L give "A and B (L)".
        string bossSSName = string.Format("{0} ({1})",
          OpponentWrestlersNameStrings(chatEntry.SSIDs),
          chatEntry.LevelName.Get());
        msg = msg.Replace("<boss_ss_name>", bossSSName);

        msg = msg.Replace("<player_name>", chatEntry.UserName);
        msg = msg.Replace("<book_name>", chatEntry.EventName.Get());

        // Defaults to empty, so the placeholder is removed when the entry carries no player ids.
        string playerSSNames = string.Empty;
        if (chatEntry.SSIDs_Player != null)
        {
          playerSSNames = OpponentWrestlersNameStrings(chatEntry.SSIDs_Player);
        }

        msg = msg.Replace("<player_ss_name>", playerSSNames);
        break;
      case ChatEntryInfo.EType.MileStone_FC:
        chatEntry = data.chatInfo as MileStoneChatEntry;
        if (chatEntry != null)
        {
          ssID = chatEntry.SSID;
        }

        msg = chatEntry.Message.Get();
        msg = msg.Replace("<player_name>", chatEntry.UserName);

        msg = msg.Replace("<fc_name>", chatEntry.EventName.Get());
        msg = msg.Replace("<fc_score>", chatEntry.Score.ToString());
        break;
    }

    message.text = msg;

    WrestlerData wrestlerData = null;
    if (!string.IsNullOrEmpty(ssID))
    {
      wrestlerData = WrestlerDataManager.Instance.GetData(ssID, true);
    }

    // Hidden first and shown again only when wrestler data is found, so an empty or unknown id
    // leaves no portrait.
    msSSImage.gameObject.SetActive(false);
    if (wrestlerData != null)
    {
      msSSImage.gameObject.SetActive(true);
      
      var wrestlerPortrait = SharedSpritesHolder.Instance.GetWrestlerPortrait(wrestlerData);
      // Uses the already loaded portrait if there is one; otherwise loads the loose texture under
      // UI/Wrestlers/ into the image on demand.
      if (wrestlerPortrait != null)
      {
        msSSImage.sprite = wrestlerPortrait;
      }
      else
      {
        LORNETIAResourceManager.Instance.LoadOnDemandLooseTextureToImage("UI/Wrestlers/" + wrestlerData.PortraitTexture, msSSImage);
      }
      // A shown portrait takes the icon's place, so the two never appear together.
      msIcon.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Joins the names of the wrestlers found for the ids with " and ". Unknown ids are skipped, and
  /// idx counts only names that were found, so no separator ever leads. For example, ids x, y, z
  /// with y unknown give "X and Z". A null array gives an empty string.
  /// </summary>
  string OpponentWrestlersNameStrings(string[] _ids)
  {
    string str = string.Empty;
    if (_ids == null)
      return str;

    int idx = 0;
    foreach (var id in _ids)
    {
      WrestlerData wrestlerData = WrestlerDataManager.Instance.GetData(id, true);
      if (wrestlerData != null)
      {
        if (idx++ != 0)
        {
          str += " and ";
        }
        str += wrestlerData.Name.Get();
      }
    }
    return str;
  }

  void PopulateFactionFeud(FactionMessageTileData data)
  {
    userName.text = data.username;
    message.text = data.message;

    // The null checks let tile variants without milestone images use this path.
    if (msIcon != null)
    {
      msIcon.sprite = null;
      msIcon.gameObject.SetActive(false);
    }

    if (msSSImage != null)
    {
      msSSImage.gameObject.SetActive(false);
    }
  }

  void PopulateTrainerBuilds(FactionMessageTileData data)
  {
    var chatEntry = data.chatInfo as TrainerBuildsChatEntry;
    userName.text = data.username;
    message.text = data.message;

    string ssID = chatEntry.SSID;
    if (msSSImage != null)
    {
      WrestlerData wrestlerData = null;
      if (!string.IsNullOrEmpty(ssID))
      {
        wrestlerData = WrestlerDataManager.Instance.GetData(ssID, true);
      }

      if (wrestlerData != null)
      {
        Sprite spr = SharedSpritesHolder.Instance.GetWrestlerPortrait(wrestlerData);
        msSSImage.sprite = spr;
      }
      // The portrait is active exactly when wrestler data was found for the entry's SSID.
      msSSImage.gameObject.SetActive(wrestlerData != null);
    }

    if (msIcon != null)
    {
      msIcon.gameObject.SetActive(false);
    }
  }
}
