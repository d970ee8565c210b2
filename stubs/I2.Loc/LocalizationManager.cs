// Stand-in for the I2 Localization plug-in: the game imports its namespace but calls nothing in it
// (its own LORNETIALocalization does the work), so only the manager's name stands here.
namespace I2.Loc
{
	public static class LocalizationManager
	{
	}
}
