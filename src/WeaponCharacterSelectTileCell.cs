using UnityEngine;

using MisaFen;


/// <summary>
/// Weapon cache equip list cell: a character of the player that can take the focused weapon, and
/// its tile's state. A tapped tile is armed (DIFF_EQUIP for a character without weapon, DIFF_SWAP
/// to replace one); tapping it again equips.
/// </summary>
public class WeaponCharacterSelectTileCell : MultiViewScrollerData
{
	public enum CharacterSelectState
	{
		WAIT,
		DIFF_EQUIP,
		DIFF_SWAP
	}

	public delegate void CallbackDelegate(WeaponCharacterSelectTileScript _tile);

	public WrestlerItem Character;

	/// <summary>
	/// Place of the character in the player's list when the cells were made.
	/// </summary>
	public int index;

	public CharacterSelectState State = CharacterSelectState.WAIT;

	/// <summary>
	/// Called when the tile of this cell is tapped.
	/// </summary>
	public CallbackDelegate OnTapCallback;

	public WeaponCharacterSelectTileCell(WrestlerItem _character, int _index)
	{
		Character = _character;
		index = _index;
	}

	public override string GetPrefabName()
	{
		return "frontEnd_weapon_character_tile";
	}
}
