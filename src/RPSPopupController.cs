/*
 * Shows the RPS wheel popup. On push it loads the wheel texture on demand into WheelSprite and
 * sets the localized title, then runs the base push. Outside battle, back closes the screen at
 * once. In battle it only plays the outro tween, whose callback does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RPSPopupController : PopupContentScreen
{
	[Header("PVP Hub Panel")]
	public Image WheelSprite;
	public static string prefabName = "all_rps_popup";

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		if (WheelSprite != null)
		{
			string filePath = ODLMiscDataManager.Instance.GetODLPath("rpsWheel");
			MisaFen.LORNETIASingleton<MisaFen.LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(filePath, WheelSprite, null, null, false, true, null, 0.25f, true);
		}
		this.SetTitle("!!RPS_TITLE", false, -1f, true);
		return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		return base.PopRoutine();
	}

	public void OnClickBack()
	{
		if (MisaFen.LORNETIASingleton<MisaFen.SceneFlowManager>.Instance.InBattleScene())
		{
			// In battle with no OutroTween, clicking back does nothing.
			if (this.OutroTween != null)
			{
				this.OutroTween.PlayWithCallback(new EventDelegate.Callback(this.BattleSceneOutroTweenCallback), true);
			}
		}
		else
		{
			this.CloseScreen();
		}
	}

	private void BattleSceneOutroTweenCallback()
	{
	}
}
