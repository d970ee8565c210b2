namespace TMPro
{
	/// <summary>
	/// The game's text component on its UI screens: a TextMeshProUGUI whose text, colour,
	/// alignment and size the screens set.
	/// </summary>
	public class LORNETIATextMeshProUGUI : TextMeshProUGUI
	{
	}
}
