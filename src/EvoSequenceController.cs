using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MisaFen;

/// <summary>
/// The superstar presentations after activating (recruiting) or promoting one: they are queued by
/// superstar group and shown when the superstar hub next shows that superstar. A promote keeps the
/// superstar as it was before, so the details can animate from its old stats. A sequence plays
/// for SequenceSeconds, then waits for the player's tap (Advance) before it ends.
/// </summary>
public class EvoSequenceController : Singleton<EvoSequenceController>
{
	public float SequenceSeconds = 2f;

	public bool mEvoSequenceActive { get; private set; }
	public bool mWaitingForAdvance { get; private set; }

	Dictionary<string, EvoSequenceMode> mPending = new Dictionary<string, EvoSequenceMode>();
	Dictionary<string, WrestlerItem> mPrevWrestlers = new Dictionary<string, WrestlerItem>();

	public void QueueActivatePresentation(string groupId)
	{
		mPending[groupId] = EvoSequenceMode.Activate;
	}

	/// <summary>
	/// prevWrestler is the superstar as it was before the promote.
	/// </summary>
	public void QueuePromotePresentation(WrestlerItem prevWrestler)
	{
		mPending[prevWrestler.Form.GroupID] = EvoSequenceMode.Promote;
		mPrevWrestlers[prevWrestler.Form.GroupID] = prevWrestler;
	}

	/// <summary>
	/// True, with its mode, when a presentation waits for the group; else mode is None.
	/// </summary>
	public bool ShouldShowPresentation(string groupId, out EvoSequenceMode mode)
	{
		if (mPending.TryGetValue(groupId, out mode))
		{
			return true;
		}
		mode = EvoSequenceMode.None;
		return false;
	}

	public bool TryGetPrevWrestler(string groupId, out WrestlerItem prevWrestler)
	{
		return mPrevWrestlers.TryGetValue(groupId, out prevWrestler);
	}

	public void RemovePromote(string groupId)
	{
		mPrevWrestlers.Remove(groupId);
	}

	public bool IsEvoActive()
	{
		return mEvoSequenceActive;
	}

	/// <summary>
	/// Plays the superstar's presentation; onComplete is called when the player has tapped past it.
	/// </summary>
	public void StartEvoEnhanceSequence(WrestlerItem wrestler, EvoSequenceMode mode, Action onComplete = null)
	{
		mPending.Remove(wrestler.Form.GroupID);
		StartCoroutine(SequenceRoutine(onComplete));
	}

	IEnumerator SequenceRoutine(Action onComplete)
	{
		mEvoSequenceActive = true;
		LockBottomMenu();
		yield return new WaitForSeconds(SequenceSeconds);
		mWaitingForAdvance = true;
		while (mWaitingForAdvance)
		{
			yield return null;
		}
		CleanupAfterSequence();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// The player's tap that ends a sequence waiting for it.
	/// </summary>
	public void Advance()
	{
		mWaitingForAdvance = false;
	}

	public void CleanupAfterSequence()
	{
		mEvoSequenceActive = false;
		mWaitingForAdvance = false;
		UnlockBottomMenu();
	}

	public void LockBottomMenu()
	{
		if (BottomMenuController.HasInstance)
		{
			BottomMenuController.Instance.HideTween.Play();
		}
	}

	public void UnlockBottomMenu()
	{
		if (BottomMenuController.HasInstance)
		{
			BottomMenuController.Instance.ShowTween.Play();
		}
	}
}
