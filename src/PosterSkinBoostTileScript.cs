/*
 * Shows one skin-boost requirement as a coloured label of the form "current/total: boost
 * description". Populate counts the character's acquired skins plus the default one. For a
 * character the player doesn't own, it also adds the save-data skins whose group matches the
 * form's group. It then compares that count with the boost's required SkinCount to pick
 * CompleteColor or IncompleteColor.
 */
using System.Text;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PosterSkinBoostTileScript : MonoBehaviour
{
    public LORNETIATextMeshProUGUI BoostLabel;
    public Color IncompleteColor;
    public Color CompleteColor;
    
    private WrestlerItem wrestler;
    private SkinBoostsData skinBoostData;


    public void Populate(WrestlerItem currWrestler, SkinBoostsData skinboostdata)
    {
        wrestler = currWrestler;
        skinBoostData = skinboostdata;
        int currSkinCount = wrestler.acquiredSkinIDs.Length + 1; // This accounts for the default skinview

        int equippedSkinCount = 0;
        var acquiredSkins = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Skins;

        // Counts every skin in the player's save data that belongs to this form's group. The count
        // is only used below when the character is not player-owned.
        foreach (var skin in acquiredSkins)
        {
            if (skin.SSGroupID == wrestler.Form.GroupID)
            {
                ++equippedSkinCount;
            }
        }

        // Characters the player doesn't own also count the skins held for their group
        if (!wrestler.IsPlayerOwned)
        {
            currSkinCount += equippedSkinCount;
        }

        // For example, 2 acquired skins plus the default give 3, which meets a SkinCount of 3 and
        // gives CompleteColor.
        bool requiredMet = currSkinCount >= skinBoostData.SkinCount;
        BoostData boostData = DataManagerCore<BoostDataManager, BoostData>.Instance.GetData(skinBoostData.BoostID, true);
        BoostItem boostItem = new BoostItem(boostData);
        // The boost record is wrapped in a BoostItem and a BuffData only to reach the description
        // key that is localised below.
        BuffData tmpBuff = new BuffData(boostItem);

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(currSkinCount);
        stringBuilder.Append("/");
        // The denominator is every skin record for the group plus one for the default skin, so 4
        // records show as "/5".
        stringBuilder.Append((DataManagerCore<SkinDataManager, SkinData>.Instance.FindAll(wrestler.Form.SSGroup.ID).Count + 1).ToString());
        stringBuilder.Append(": ");
        stringBuilder.Append(LORNETIALocalization.Get(tmpBuff.Desc));

        BoostLabel.text = stringBuilder.ToString();
        BoostLabel.color = requiredMet ? CompleteColor : IncompleteColor;
    }

}
