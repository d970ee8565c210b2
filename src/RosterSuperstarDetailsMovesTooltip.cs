/*
 * Fills a tooltip with move tiles for the wrestler passed in the screen info. It clears the tile
 * group on every call. For a roster tooltip it adds one tile per non-null innate card, using a
 * prefab looked up by name. For a consumables tooltip it adds the active abilities, then the
 * passive ones, from the directly referenced prefab. Roster mode is checked first, so when both
 * flags are set only innate moves appear. When neither flag is set, the group is left empty.
 */
using LORNETIA;
using TMPro;
using UnityEngine;

public class RosterSuperstarDetailsMovesTooltip : MonoBehaviour, UIToolTipScreen {

	[Header("Moves Tooltip"), SerializeField]
	Transform moveTileGroup;

	/// <summary>
	/// The Hub Moves Tooltip Tile or On Roster tile
	/// </summary>
	[SerializeField]
	string moveTilePrefabName;

	[SerializeField]
    GameObject moveTilePrefab;

	public const string INFO_WRESTLER = "wrestler";

	public const string INFO_ONROSTER = "onRoster";

    public const string INFO_ONCONSUMABLES = "onConsumables";

    public void Populate(UIScreen.ScreenInfo info) {

		WrestlerItem dataItem = info.Get<WrestlerItem>(INFO_WRESTLER);

		bool isOnRoster = info.TryGet<bool>(INFO_ONROSTER);
        bool isOnConsumables = info.TryGet<bool>(INFO_ONCONSUMABLES);
   

		// The group is cleared before the null check, so a missing wrestler leaves an empty
		// tooltip rather than old tiles.
		moveTileGroup.DestroyAllChildren();

		if (dataItem == null) {
			return;
		}
		if (isOnRoster) {
            foreach (AbilityItem data in dataItem.InnateCards) {
				// Empty innate slots get no tile.
				if (data == null)
					continue;

				TrainerMoveTileController tile = moveTileGroup.InstantiateAsChild(
					UIPrefabs.GetPrefab(moveTilePrefabName)).GetComponent<TrainerMoveTileController>();
				// The preview state written by Populate is not read afterwards.
				AbilityItem.AbilityPreviewState state = AbilityItem.AbilityPreviewState.NO_CHANGE;
				tile.Populate(data, null, null, out state);
			}
		}
		else{
            if (isOnConsumables) {

                for (int i = 0; i < dataItem.AbilitySet.Length; i++) {

                     MovesTooltipItemScript tile = moveTileGroup.InstantiateAsChild(
                   moveTilePrefab).GetComponent<MovesTooltipItemScript>();
                    // The second argument is false for active abilities here and true for the
                    // passive loop below.
                    tile.Populate(dataItem.AbilitySet[i], false);


                }
                for (int i = 0; i < dataItem.PassiveAbilitySet.Length; i++) {

                    MovesTooltipItemScript tile = moveTileGroup.InstantiateAsChild(
                  moveTilePrefab).GetComponent<MovesTooltipItemScript>();
                    tile.Populate(dataItem.PassiveAbilitySet[i], true);


                }

            }
        }

	}

}
