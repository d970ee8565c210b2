/*
 * Shows one reward by loading its item texture into the prize image and labelling the amount only
 * when more than one unit is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactionFeudLeaderboardPrizeTileScript : MonoBehaviour
{
    public Image prizeImage;
    public LORNETIATextMeshProUGUI val_prizeAmt;

    public void Populate(RewardEntry rewardEntry)
    {
        // Generate the reward image from resources.
        rewardEntry.LoadItemTextureToImage(prizeImage);

        // Set prize amount.
        if (rewardEntry.Amount > 1)
        {
            // An amount of 5 reads "x5".
            val_prizeAmt.text = "x" + rewardEntry.Amount;
        }
        else
        {
            // An amount of 1 or less clears the label, so leftover text from an earlier reward is
            // removed.
            val_prizeAmt.text = string.Empty;
        }
    }
}
