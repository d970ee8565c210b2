using MisaFen;

/// <summary>
/// The bottom screen of the front end's stack ("frontEnd_main_menu_root"): the main menu, with
/// the bottom menu bar shown over it. The other front-end screens are pushed over it and popped
/// back to it.
/// </summary>
public class MainMenuStackRoot : UIScreen
{
	public const string prefabName = "frontEnd_main_menu_root";

	/// <summary>
	/// True while the main menu root is the top screen, with nothing pushed over it.
	/// </summary>
	public static bool isTop
	{
		get { return Singleton<UIManager>.HasInstance && Singleton<UIManager>.Instance.TopScreen() is MainMenuStackRoot; }
	}

	public override void Setup()
	{
	}

	/// <summary>
	/// Coming back to the root shows the main menu's icon in the top menu.
	/// </summary>
	public override void OnFocus()
	{
		base.OnFocus();
		if (Singleton<TopMenuController>.HasInstance)
		{
			Singleton<TopMenuController>.Instance.UpdateTopIconSprite(MenuType.Main);
		}
	}
}
