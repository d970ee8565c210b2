using UnityEngine;
using UnityEngine.UI;
using TMPro;

using MisaFen;


/// <summary>
/// Poster tile cell.
/// </summary>
public class PosterTileCell : ScrollerDataBase
{
	/// <summary>
	/// Poster shown by this scroller cell.
	/// </summary>
	public PosterData poster;

	public bool		Selected;


}
