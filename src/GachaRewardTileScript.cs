/*
 * Shows one possible gacha reward from a GachaRewardTileData. It rebuilds an item tile under
 * itemSpawn and writes a range label that depends on the reward type. For wrestler rewards it
 * stores the star range and duplicate shard value and routes the tile's click to
 * OnClickGachaPoster. That method passes these values on in the screen info of the poster detail
 * screen it queues.
 */
using MisaFen;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class GachaRewardTileScript : MonoBehaviour
{
    [SerializeField]
    GameObject itemSpawn;

    [SerializeField]
    LORNETIATextMeshProUGUI range;

    GachaRewardTileData data;
    public GachaRewardTileData Data { get { return this.data; } }

    /// <summary>
    /// Set only in the wrestler case; when true, Populate wires the tile's click to the poster
    /// detail screen.
    /// </summary>
    private bool isPosterOnClick = false;
    private WrestlerItem mCurrentWrestler;
    public delegate void CallbackDelegate(GachaRewardTileScript tile);
    public CallbackDelegate OnClickCallback;
    private int pullMinStars;
    private int pullMaxStars;
    private int pullMinShards;
    private int pullMaxShards;
    private int pullConvertShards;
    public void Populate(GachaRewardTileData data)
    {
        this.data = data;
        // Earlier item tiles are removed first so repopulating does not stack them.
        itemSpawn.transform.DestroyAllChildren();

        ItemTileScript item = ItemTileScript.CreateItemTile(itemSpawn.transform);
        if (item)
        {
            item.Populate(data.itemRewarded);
        }

        switch (data.type)
        {
            case GachaRewardType.Wrestler:
                range.text = string.Empty;
                item.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                item.transform.SetLocalPositionY(-15);
                item.SupressRarityStars();

                isPosterOnClick = true;
                mCurrentWrestler = new WrestlerItem(data.itemRewarded.Poster.WrestlerID, 0);
                pullMinStars = data.min;
                pullMaxStars = data.max;
                pullConvertShards = data.itemRewarded.Poster.DupeValue;
                break;

            case GachaRewardType.Shard:
                // The argument is already a string, so the n0 format does not change it: min 5
                // gives a small raised x followed by 5. Differing values use the localized range
                // text with both markups.
                if (data.min == data.max)
                {
                    range.text = string.Format("{0:n0}", "<size=66%><voffset=.18em>x</voffset></size>" + data.min.ToString());
                }
                else
                {
                    range.text = string.Format(LORNETIALocalization.Get("!!GACHA_REWARD_TP_RANGE"), "<size=66%><voffset=.18em>x</voffset></size>" + data.min.ToString(), "<size=66%><voffset=.18em>x</voffset></size>" + data.max.ToString());
                }

                pullMinShards = data.min;
                pullMaxShards = data.max;
                break;
            case GachaRewardType.Skin:
                range.text = data.itemRewarded.Skin.SkinVisual.SkinName;
                break;
            default:
                if (data.min == data.max)
                    range.text = string.Format("{0:n0}", "<size=66%><voffset=.18em>x</voffset></size>" + data.min.ToString());
                else
                    range.text = string.Format(LORNETIALocalization.Get("!!GACHA_REWARD_DEFAULT_RANGE"), "<size=66%><voffset=.18em>x</voffset></size>" + data.min.ToString(), "<size=66%><voffset=.18em>x</voffset></size>" + data.max.ToString());
                break;
        }
        if (isPosterOnClick)
        {
            item.onClick = OnClickGachaPoster;
        }
    }

    private string IntToRarityString(int value)
    {
        return "rarity = " + value;
    }

    /// <summary>
    /// Packs the wrestler and the stored star and shard ranges into the screen info; shard fields
    /// stay at whatever this instance last held.
    /// </summary>
    public void OnClickGachaPoster(GameObject go)
    {
        var info = new UIScreen.ScreenInfo();
        info.Add("wrestler", mCurrentWrestler);
        info.Add("showCurrent", false);
        info.Add("pullMinStars", pullMinStars);
        info.Add("pullMaxStars", pullMaxStars);
        info.Add("pullMinShards", pullMinShards);
        info.Add("pullMaxShards", pullMaxShards);
        info.Add("pullConvertShards", pullConvertShards);

        GachaDetailController GachaDetailController = Singleton<UIManager>.Instance.GetScreen<GachaDetailController>();
        // loot_id is added only when the gacha detail screen exists and its selected gacha has an
        // event.
        if (GachaDetailController != null&& GachaDetailController.GetSelectedGacha()!=null&& GachaDetailController.GetSelectedGacha().Event!=null)
        {
            info.Add("loot_id", GachaDetailController.GetSelectedGacha().Event.ID);
        }
        Singleton<UIManager>.Instance.QueuePush("frontEnd_poster_detail", info);
    }
}
