/*
 * Fills a defeat-tip panel with an icon, two prompts, a fight count and an optional reward object,
 * then pulses the icon.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostMatchDefeatTip : MonoBehaviour
{
	#region Serializable Variables
	public Image TipIcon;
	public LORNETIATextMeshProUGUI Val_Prompt;
	public LORNETIATextMeshProUGUI Val_Prompt2;
	public LORNETIATextMeshProUGUI Val_FightCount;
	public GameObject RewardTarget; 

	public UITweenController ShowTween;
	public UITweenController PulseIconTween;
	#endregion

	/// <summary>
	/// Each argument overwrites its target only when it is non-empty and the target exists, so
	/// omitted arguments keep whatever the prefab shows. An attached reward is reparented under
	/// RewardTarget; SetParent with one argument keeps its world position. The pulse tween plays on
	/// every call, whichever arguments were given.
	/// </summary>
	public void Populate(Sprite iconSprite = null, string promptText = "", string fightCountText = "", GameObject attachedReward = null, string promptText2 = "")
	{
		if (iconSprite != null && TipIcon != null)
		{
			TipIcon.sprite = iconSprite;
		}
		if (promptText != string.Empty && Val_Prompt != null)
		{
			Val_Prompt.text = promptText;
		}
		if (promptText2 != string.Empty && Val_Prompt2 != null)
		{
			Val_Prompt2.text = promptText2;
		}
		if (fightCountText != string.Empty && Val_FightCount != null)
		{
			Val_FightCount.text = fightCountText;
		}
		if (attachedReward != null && RewardTarget != null)
		{
			attachedReward.transform.SetParent(RewardTarget.transform);
		}
		if(PulseIconTween != null)
		{
			PulseIconTween.Play();
		}
	}

	#region Public Interface
	public void OnClickLevelUp()
	{
	}
	
	public void OnClickRequestHelp()
	{
	}
	
	public void OnClickUsePosters()
	{
	}
	#endregion
}
