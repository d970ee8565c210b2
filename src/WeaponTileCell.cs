using UnityEngine;

using MisaFen;


/// <summary>
/// Weapon cache scroller cell: a weapon the player holds and how its tile shows it.
/// </summary>
public class WeaponTileCell : ScrollerDataBase
{
	public delegate void CallbackDelegate(WeaponTileScript _tile);

	/// <summary>
	/// Weapon shown by this scroller cell.
	/// </summary>
	public WeaponItem weaponItem;

	/// <summary>
	/// Place of the weapon in the player's list when the cells were made.
	/// </summary>
	public int index;

	public bool		Selected;
	public bool		Equipped;
	public bool		Favorite;
	public bool		newItem;

	/// <summary>
	/// Called when the tile of this cell is tapped.
	/// </summary>
	public CallbackDelegate OnTapCallback;

	public WeaponTileCell(WeaponItem _weaponItem, int _index)
	{
		weaponItem = _weaponItem;
		index = _index;
	}
}
