/*
 * In battle scenes only, sets an animator speed float once per state visit, choosing the speed by
 * the current value of an integer control parameter. On state exit, the float is put back to the
 * value it had on entry.
 */
using System;
using MisaFen;
using UnityEngine;

[Serializable]
public class AnimSpeedItem
{
	public int control_index;
	public float speed = 1f;
}

public class AnimSpeedSmb : StateMachineBehaviour
{
	private bool mIsInBattle;
	private float mOriginalSpeed;
	public string SpeedParameter = string.Empty;
	public string ControlParameter = string.Empty;
	public int TargetLayer;

	public AnimSpeedItem[] ControlSpeedList = new AnimSpeedItem[1];
	private bool mAlterSpeed;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The scene is checked on every entry. Outside battle, all three callbacks do nothing.
		this.mIsInBattle = (LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene() == SceneFlowManager.Scene.Battle);
		if (!this.mIsInBattle)
		{
			return;
		}
		if (SpeedParameter == string.Empty || ControlParameter == string.Empty)
		{
			mAlterSpeed = false;
		} else {
			mAlterSpeed = true;
		}

		// The entry value is saved even when no alteration is configured, so OnStateExit can
		// restore it.
		this.mOriginalSpeed = animator.GetFloat(this.SpeedParameter);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!this.mIsInBattle)
		{
			return;
		}

		// The speed is applied only once the target layer's weight reaches 1, and the first
		// matching entry wins. The flag is cleared even when no entry matches, which leaves the
		// speed unchanged.
		if (mAlterSpeed && Mathf.Approximately(animator.GetLayerWeight(TargetLayer), 1f))
		{
			for (int i=0; i < ControlSpeedList.Length; i++)
			{
				if (ControlSpeedList[i].control_index == animator.GetInteger(ControlParameter))
				{
					animator.SetFloat(SpeedParameter, ControlSpeedList[i].speed);
					break;
				}
			}
			mAlterSpeed = false;
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!this.mIsInBattle || this.SpeedParameter == string.Empty)
		{
			return;
		}
		animator.SetFloat(this.SpeedParameter, mOriginalSpeed);
	}
}
