using UnityEngine;

/// <summary>
/// Where a boost comes from; the boost files key their boost matrix by it.
/// </summary>
public enum BoostEnum {
	Boost,
	Gear,
	Skin,
	Link,
	Trainer,
	Weapon,
	Faction,
}
