using UnityEngine;
using MisaFen;

/// <summary>
/// A boost as a faction hands it to its members: the faction and the boost row. The boost files
/// list these as the boost's applications.
/// </summary>
public class FactionItem
{
	public string FactionID;
	public string BoostID;
}
