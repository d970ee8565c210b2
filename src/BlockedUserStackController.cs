/*
 * A stack screen whose push only releases the input lock and then defers to the base routine.
 */
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

public class BlockedUserStackController : StackBaseController
{
	// =====================
	// External methods
	// =====================

	public override void Setup()
	{
	}

	public override System.Collections.IEnumerator PushRoutine(ScreenInfo info)
	{
		InputLock.Unlock();

		return base.PushRoutine(info);
	}
}
