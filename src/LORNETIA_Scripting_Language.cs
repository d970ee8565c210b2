/// <summary>
/// The namespace of the game's scripting language for fight sequences; WrestlerFightController
/// names it, and nothing of it is used by the code.
/// </summary>
namespace LORNETIA_Scripting_Language
{
}
