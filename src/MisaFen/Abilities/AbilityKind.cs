namespace MisaFen.Abilities
{
	/// <summary>
	/// How an ability is used: tapped when its meter is full, fired by itself at a battle phase,
	/// or used as an item from the consumables flyout.
	/// </summary>
	public enum AbilityKind
	{
		Active,
		Passive,
		Consumable
	}
}
