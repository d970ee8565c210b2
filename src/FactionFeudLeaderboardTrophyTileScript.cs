using MisaFen;
using System.Collections;
using TMPro;
using UnityEngine;

public class FactionFeudLeaderboardTrophyTileScript : MonoBehaviour
{
    //Public declarations
    /// <summary>
    /// Object containing the header info.
    /// </summary>
    public GameObject TrophyHeader;

    /// <summary>
    /// Text field displaying the trophy name.
    /// </summary>
    public LORNETIATextMeshProUGUI val_trophyName;

    public GameObject PrizeTileTemplate;
    public GameObject PrizeGridRoot;
    public GameObject MyFactionFlagRoot;

    //Private declarations
    private int populateWaitTicks = 0;
    private bool isPopulating = false;
    private RewardEntry[] rewardArray;

    /// <summary>
    /// An empty or null trophyName hides the header. A named trophy only sets the text and never
    /// re-enables the header, so a reused tile that once hid it stays hidden.
    /// </summary>
    public void Populate(string trophyName, RewardEntry[] rewardArray, bool isMyRank = false)
    {
        //Hide the header if we don't have any trophy name data. Not every rank will have a trophy.
        if (string.IsNullOrEmpty(trophyName))
        {
            if (TrophyHeader != null)
            {
                TrophyHeader.SetActive(false);
            }
        }
        else
        {
            if (val_trophyName != null)
            {
                val_trophyName.text = trophyName;
            }
        }

        // Toggle on or off the my faction flag.
        if (MyFactionFlagRoot != null)
        {
            if (isMyRank)
            {
                MyFactionFlagRoot.SetActive(true);
            }
            else
            {
                MyFactionFlagRoot.SetActive(false);
            }
        }

        //Clear out any old tiles before repopulating. DO NOT get rid of the grid layout component.
        foreach (Transform child in PrizeGridRoot.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        //This is to give the tile a Start tick before attempting to populate grid elements.
        this.populateWaitTicks = 0;
        isPopulating = true;
        this.rewardArray = rewardArray;
    }

    /// <summary>
    /// Waits one frame after Populate before building tiles, so the destroyed tiles are gone and
    /// the tile has had its Start tick.
    /// </summary>
    private void Update()
    {
        if (isPopulating)
        {
            if (populateWaitTicks < 1)
            {
                populateWaitTicks++;
            }
            else
            {
                PopulateTiles();
                isPopulating = false;
            }
        }
    }

    public void PopulateTiles()
    {
        if (rewardArray != null)
        {
            // A null rewardArray builds no tiles, which leaves the grid empty.
            for (int i = 0; i < rewardArray.Length; i++)
            {
                GameObject tileObj = ItemTileScript.CreateItemTile(PrizeGridRoot.transform).gameObject;
                tileObj.SetActive(true);
                StartCoroutine(PopulatePrizeTile(tileObj, rewardArray[i]));
            }
        }
    }

    IEnumerator PopulatePrizeTile(GameObject tile, RewardEntry rewardEntry)
    {
        // Polls each frame until the created tile has its ItemTileScript, then fills it.
        while (tile.GetComponent<ItemTileScript>() == null)
        {
            yield return 0;
        }

        tile.GetComponent<ItemTileScript>().Populate(rewardEntry, ItemNumberOrientation.Below, rewardEntry.Amount);

        // Scales each prize tile to two thirds of its size on X and Y, leaving Z unchanged.
        tile.transform.SetLocalScaleX(0.666f);
        tile.transform.SetLocalScaleY(0.666f);
    }
}
