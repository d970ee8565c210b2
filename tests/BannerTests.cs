using MisaFen;
using UnityEngine;
using Xunit;

// Issue 9, jobs 3 and 5: banners and the slide show, tooltips, driven from the start.
public class BannerTests
{
	[Fact]
	public void FavouringAWeaponOpensATooltipThatItsCloseButtonCloses()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "WeaponsTab");
		FrontEndTests.TapUntil("WeaponsTab", "Weapon_weapon_chair");
		GameRun.RunUntil(() => !InputLock.IsLocked(), 100);
		Assert.Null(GameObject.Find("CloseButton"));

		FrontEndTests.TapUntil("FavoriteButton", "CloseButton");
		Assert.Equal("!!WEAPON_CACHE_FAVORTIE_LOCKED", GameObject.Find("Text").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		GameRun.Tap("CloseButton");
		GameRun.RunUntil(() => !Singleton<UIToolTipController>.Instance.IsActive(), 100);
	}
}
