/// <summary>
/// The namespace of the loading screen's settings; WPGame names it, and the settings that the
/// code reads are on LoadingScreenController.
/// </summary>
namespace LoadingScreen_Config
{
}
