/*
 * A base screen that reads "MenuType" from the push info and shows the bottom menu named by that
 * type. On pop it hides that menu if a BottomMenuController instance exists. Neither method is an
 * iterator, so the menu calls run as soon as the routine is requested, before the base enumerator
 * is returned.
 */
using System.Collections;

public abstract class StackBaseController : UIScreen
{
	protected MenuType type;

	protected StackBaseController()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		type = info.Get<MenuType>("MenuType");
		MisaFen.Singleton<BottomMenuController>.Instance.ShowSingleMenu(type.ToString(), false, true);
		return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		if (MisaFen.Singleton<BottomMenuController>.HasInstance)
		{
			MisaFen.Singleton<BottomMenuController>.Instance.HideMenu(type.ToString());
		}
		return base.PopRoutine();
	}
}
