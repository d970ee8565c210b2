/*
 * Builds and shows the popup that lists what a wrestler gains from its next enhancement.
 * EnhanceInfo holds one entry's type, title and body, with an icon looked up from the type.
 * GetSSEnhanceInfoAtNextRarity makes those entries by comparing the wrestler with the result of
 * CreateNextSS. OpenEnhancePopup packs the wrestler and the list into screen info and queues the
 * popup. PushRoutine reads them back and calls Populate, which writes the description and one tile
 * per entry.
 */
using MisaFen;
using Multiplayer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EnhanceInfo
{
    public enum InfoType
    {
        None,
        MaxLevel,
        NewMove,
        NewMoveLevel,
        NewTrainerSkill,
        UpTalent,
        UpHealth
    }

		public InfoType Type;
    public Sprite IconSprite = null;
    public string Title;
    public string Body;
    public int BadgeCount;

    public EnhanceInfo(InfoType _type, string _title, string _body)
    {
        Type = _type;
        // The icon is resolved once, from the type passed to the constructor; assigning Type later
        // does not change IconSprite.
        IconSprite = MisaFen.Singleton<SharedSpritesHolder>.Instance.GetSSEnhanceTypeIcon(Type);
        Title = _title;
        Body = _body;
    }
}
public class RosterSuperstarEnhancePopupController : PopupContentScreen
{
    #region [[ Defines ]]
    [Header("Roster Superstar Enhance Info Popup")]
    [SerializeField] private LORNETIATextMeshProUGUI Description;
    [SerializeField] private GameObject TileGrid_Root;
    [SerializeField] private GameObject ScrollableTileGrid_Root;
    [SerializeField] private GameObject Tile_Prefab;

    [SerializeField] private Sprite[] IconImages;

    #endregion

    #region [[ Member ]]
    public const string infoCurrentWrestler = "current_wrestler";
    public const string infoEnhanceItemList = "enhance_elm_list";

    private WrestlerItem mCurrentWrestler = null;
    private List<EnhanceInfo> EnhanceElementList;
    private bool CanEvo = false;

    #endregion

    #region static functions

    public static void OpenEnhancePopup(WrestlerItem _w, List<EnhanceInfo> _list)
    {
        var info = new UIScreen.ScreenInfo();
        info.Add(infoCurrentWrestler, _w);
        info.Add(infoEnhanceItemList, _list);
        // QueuePush queues the popup, so the screen opens after any screens already queued.
        UIManager.Instance.QueuePush(UIPrefabs.GetPrefab<UIScreen>("frontEnd_ss_enhance_info"), info);
    }

    #endregion

    #region Setup

    public override void Setup() {
        // Tile_Prefab is replaced before base setup; CreateNewTile instantiates this resolved
        // prefab.
        Tile_Prefab = LORNETIAPrefabManager.Instance.FixPrefab(Tile_Prefab) as GameObject;
        base.Setup();
    }

    #endregion

    #region Transitions

    public override IEnumerator PushRoutine(UIScreen.ScreenInfo info) {
        // Populate runs before the base push routine, so the tiles and title exist before the
        // popup transitions in.
        mCurrentWrestler = info.TryGet<WrestlerItem>(infoCurrentWrestler);
        EnhanceElementList = info.TryGet<List<EnhanceInfo>>(infoEnhanceItemList);
        Populate();
        SetTitle("!!ENHANCE_DETAILS", false);

        return base.PushRoutine(info);
    }

    public override void PostPush()
    {
        base.PostPush();
    }

    public override IEnumerator PopRoutine()
    {
        return base.PopRoutine();
    }

    #endregion

    #region Info setup

    /// <summary>
    /// Returns an empty list for a null wrestler, for no next step, or when the next step keeps the
    /// same form ID. Otherwise the rarity entry comes first, followed by either the new-move
    /// entries or one move-level entry.
    /// </summary>
    public static List<EnhanceInfo> GetSSEnhanceInfoAtNextRarity(WrestlerItem _w)
    {
        var list = new List<EnhanceInfo>();

        if (_w == null) return list;

        WrestlerItem big = _w;

        WrestlerItem next = big.CreateNextSS(true);

        if (next == null) return list;

        if (big.Form.ID != next.Form.ID)
        {
            EnhanceInfo info = NewRarityInfo(next);

            if (info != null) list.Add(info);

            List<EnhanceInfo> move_info = NewMovesInfo(big, next);

            // When the next form unlocks no new move, one move-level entry is added instead.
            if (move_info.Count > 0) list.AddRange(move_info);
            else
            {
                info = NewMoveLevelInfo(next);
                if (info != null) list.Add(info);
            }
        }
        return list;
    }

    protected static EnhanceInfo NewRarityInfo(WrestlerItem _next)
    {
        string text = LORNETIALocalization.Get("!!ROSTER_ENHANCE_RARITY_INFO");
        text = text.Replace("<star_count>", _next.Form.Rarity.ToString());

        string body = LORNETIALocalization.Get("!!ROSTER_ENHANCE_RARITY_INFO_DESC");
        body = body.Replace("<max_level>", _next.MaxLevel.ToString());
        return new EnhanceInfo(EnhanceInfo.InfoType.MaxLevel, text, body);
    }

    protected static List<EnhanceInfo> NewMovesInfo(WrestlerItem _current, WrestlerItem _next)
    {
        List<EnhanceInfo> list = new List<EnhanceInfo>();
        // A move counts as new when its slot is empty now and filled in the next form. The current
        // card array is indexed with the next form's length.
        for (int i = 0; i < _next.InnateCards.Length; i++)
        {
            if (_current.InnateCards[i] == null &&
                _next.InnateCards[i] != null)
            {
                string info = LORNETIALocalization.Get("!!ROSTER_ENHANCE_NEW_MOVE_INFO");
                info = info.Replace("<new_move>", _next.InnateCards[i].Form.Name);

                string body = _next.InnateCards[i].GetParsedDescription();

                list.Add(new EnhanceInfo(EnhanceInfo.InfoType.NewMove, info, body));
            }
        }
        return list;
    }

    protected static EnhanceInfo NewMoveLevelInfo(WrestlerItem _next)
    {
        string text = LORNETIALocalization.Get("!!ROSTER_ENHANCE_NEW_MOVE_LEVEL_INFO");
        string body = LORNETIALocalization.Get("!!ROSTER_ENHANCE_NEW_MOVE_LEVEL_INFO_DESC");
        // The max level in the body comes from the next form's first innate card.
        body = body.Replace("<max_level>", _next.InnateCards[0].AbilityMaxLevel(_next).ToString());
        return new EnhanceInfo(EnhanceInfo.InfoType.NewMoveLevel, text, body);
    }

    public void Populate()
    {
        Description.text = string.Empty;
        if (mCurrentWrestler != null)
        {
            // The <enhance> token is replaced only when CanPromote returns true.
            CanEvo = mCurrentWrestler.CanPromote();
            string _desc = LORNETIALocalization.Get("!!ROSTER_ENHANCE_INFO_DESC");
            _desc = _desc.Replace("<ss_name>", mCurrentWrestler.Form.Name);
            _desc = _desc.Replace("<ss_title>", mCurrentWrestler.Form.Title);
            _desc = _desc.Replace("<level>", mCurrentWrestler.MaxLevel.ToString());

            if (CanEvo)
            {
                string evo = LORNETIALocalization.Get("!!ROSTER_ENHANCE_INFO_EVO");
                _desc = _desc.Replace("<enhance>", evo);
            }
            Description.text = _desc;
        }

        // Populate main enhance list
        GameObject itemGrid = TileGrid_Root;
        // More than four entries go into the scrolling grid, e.g. five entries scroll and four fit
        // the fixed grid; only the chosen grid is activated.
        if (EnhanceElementList.Count > 4)
        {
            itemGrid = ScrollableTileGrid_Root;
        }
        foreach (var e in EnhanceElementList)
        {
            EnhanceInfoTileController tile = CreateNewTile(itemGrid);
            tile.Populate(e.IconSprite, e.Title, e.Body);
        }

        itemGrid.SetActive(true);
    }

    protected EnhanceInfoTileController CreateNewTile(GameObject _parent)
    {
        EnhanceInfoTileController ti = null;
        GameObject go = _parent.InstantiateAsChild(Tile_Prefab);
        // Returns null if instantiation gave no object or the object has no tile component.
        if (go != null) ti = go.GetComponent<EnhanceInfoTileController>();
        return ti;
    }

    #endregion

    public void OnClickClose()
    {
        Back();
    }
}
