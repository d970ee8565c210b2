public partial class TutorialController
{
	/// <summary>
	/// IDs of the tutorial states that the battle code starts by name.
	/// </summary>
	public static class Names
	{
		public const string Fight1_ExplainLineClear = "Fight1_ExplainLineClear";
		public const string Fight1_Cascade = "Fight1_Cascade";
	}
}
