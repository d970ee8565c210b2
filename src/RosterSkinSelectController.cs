using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The superstar's skin choice, opened from the superstar hub: one tile per look of its group.
/// Tapping a tile marks the skin seen and, when the superstar holds it (the default look always),
/// wears it on the server.
/// </summary>
public class RosterSkinSelectController : UIScreen
{
	const string infoWrestler = "wrestler";

	public UITweenController ShowInfoTween;
	public UITweenController HideInfoTween;
	public Transform SkinTileGroup;
	public GameObject SkinTilePrefab;

	public WrestlerItem Wrestler { get; private set; }

	public override void Setup()
	{
		SkinTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(SkinTilePrefab) as GameObject;
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		Wrestler = info.TryGet<WrestlerItem>(infoWrestler);
		SkinTileGroup.DestroyAllChildren();
		foreach (SkinVisualData visual in DataManagerCore<SkinVisualDataManager, SkinVisualData>.Instance.GetDatabase())
		{
			if (visual.SSGroupID != Wrestler.Form.GroupID)
			{
				continue;
			}
			PosterSkinTileScript tile = SkinTileGroup.InstantiateAsChild(SkinTilePrefab).GetComponent<PosterSkinTileScript>();
			tile.name = "Skin_" + visual.ID;
			tile.Populate(Wrestler, visual);
			// A tap on the tile chooses its skin.
			UnityEngine.UI.Button button = tile.GetComponent<UnityEngine.UI.Button>();
			if (button != null)
			{
				button.onClick.AddListener(() => OnClickSkinTile(tile));
			}
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// False when the superstar does not hold the skin; the look stays as it was.
	/// </summary>
	public bool SelectSkin(SkinVisualData visual)
	{
		bool isDefault = visual.ID == Wrestler.Form.SSGroup.DefaultSkinVisualID;
		Singleton<NewSkinsStackManager>.Instance.MarkSeen(visual.GetSkinDataID());
		if (!isDefault && System.Array.IndexOf(Wrestler.acquiredSkinIDs, visual.GetSkinDataID()) < 0)
		{
			return false;
		}
		// The server keeps the look and sends the wrestler wearing it.
		Multiplayer.Multiplayer.WearSkin(Singleton<SessionManager>.Instance.theSession, Wrestler.Form.ID, visual.ID, null).Execute();
		return true;
	}

	public void OnClickSkinTile(PosterSkinTileScript tile)
	{
		SelectSkin(tile.skinVisual);
	}
}
