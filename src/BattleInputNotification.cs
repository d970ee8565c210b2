using MisaFen;

/// <summary>
/// The battle scene's object for input notices; the HUD destroys it with the board when the
/// match ends.
/// </summary>
public class BattleInputNotification : Singleton<BattleInputNotification>
{
}
