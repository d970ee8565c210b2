/// <summary>
/// The character info popup of the battle HUD: the info popup, opened from a portrait or a
/// status effect, and closed with the other popups.
/// </summary>
public class BattleHudCharacterInfoController : BattleCharInfoPopupController
{
	public PlayerState mPlayer
	{
		get { return player; }
	}

	/// <summary>
	/// Populates and shows the popup for a battle wrestler.
	/// </summary>
	public new void Populate(PlayerState playerState)
	{
		base.Populate(playerState);
		Show();
	}

	public void OnClose()
	{
		HideAndDestroy();
	}
}
