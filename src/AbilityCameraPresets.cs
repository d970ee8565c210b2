using UnityEngine;
using MisaFen;

/// <summary>
/// Ability camera a weapon character uses. WrestlerModel picks the fight camera's ability node
/// whose name contains the preset's name.
/// </summary>
public enum AbilityCameraPresets {
	Default,
	Close,
	Wide,
	Low,
}
