/// <summary>
/// The namespace of the game's bridge to the device's own code; WPGame.AIvsAILogAndNarrative.cs names it, and nothing of
/// it is used on this platform.
/// </summary>
namespace LORNETIABridge
{
}
